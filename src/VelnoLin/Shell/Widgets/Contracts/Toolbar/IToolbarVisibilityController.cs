using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Widgets.Contracts.Toolbar
{
    /// <summary>
    /// Interface for controlling the toolbar.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public interface IToolbarVisibilityController
    {
        /// <summary>
        /// Dockable characteristics of the toolbar whose visibility is controlled.
        /// </summary>
        IDockAbleViewCharacteristics DockAbleViewCharacteristics { get; }
    }
}
