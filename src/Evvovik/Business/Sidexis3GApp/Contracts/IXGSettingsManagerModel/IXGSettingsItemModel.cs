namespace Evvovik.Business.Sidexis3GApp.Contracts.IXGSettingsManagerModel
{
    /// <summary>
    /// describes an icon-based button that launches some XG device settings dialog
    /// (example: "Calibration")
    /// </summary>
    public interface IXGSettingsItemModel
    {
        string IconPath { get; }
        string Name { get; }
        IXGSettingsItemHelpText Description { get; }

        /// <summary>
        /// Decides in which group the GUI places this button.
        /// </summary>
        XGSettingsCategorys Category { get; }

        /// <summary>
        /// Opens the settings dialog this button stands for.
        /// </summary>
        void Execute();
    }
}
