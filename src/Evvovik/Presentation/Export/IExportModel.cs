namespace Evvovik.Presentation.Export
{
    /// <summary>
    /// Represents the whole module.
    /// </summary>
    public interface IExportModel
    {
        /// <summary>
        /// Opens the export module's main view.
        /// </summary>
        void ShowExportView();
    }
}
