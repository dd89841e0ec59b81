using System.Windows.Controls;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Dockable workspace: adds docked sizes, state and activation to the floating characteristics
    /// and registration callbacks.
    /// </summary>
    public interface IDockAbleViewCharacteristics : IFloatAbleViewCharacteristics, IRegistrationAware
    {
        /// <summary>
        ///  Gets or sets a value indicating whether this workspace is dock able.
        /// </summary>
        bool IsDockAble { get; set; }

        /// <summary>
        /// Gets or sets the minimum width of the docked workspace.
        /// </summary>
        /// <value>The minimum width of the docked workspace.</value>
        double DockedMinWidth { get; set; }

        /// <summary>
        /// Gets or sets the maximum width of the docked workspace.
        /// </summary>
        /// <value>The maximum width of the docked workspace.</value>
        double DockedMaxWidth { get; set; }

        /// <summary>
        /// Gets or sets the minimum height of the docked workspace.
        /// </summary>
        /// <value>The minimum height of the docked workspace.</value>
        double DockedMinHeight { get; set; }

        /// <summary>
        /// Gets or sets the maximum height of the docked workspace.
        /// </summary>
        /// <value>The maximum height of the docked workspace.</value>
        double DockedMaxHeight { get; set; }

        /// <summary>
        ///     Gets the status of the workspace.
        /// </summary>
        DockAbleViewState CurrentState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the active docked workspace for his region.
        /// </summary>
        bool IsActive { get; set; }
        
        /// <summary>
        /// Read-only sizes, separate from the settable docked and floating limits.
        /// </summary>
        double MinWidth { get; }

        /// <summary>
        /// Maximum counterpart of MinWidth; keep MinWidth not larger than this value.
        /// </summary>
        double MaxWidth { get; }

        /// <summary>
        /// Read-only height limit, paired with MaxHeight.
        /// </summary>
        double MinHeight { get; }

        /// <summary>
        /// Keep MinHeight not larger than this value.
        /// </summary>
        double MaxHeight { get; }

        /// <summary>
        /// Vertical scroll bar policy for the workspace content.
        /// </summary>
        ScrollBarVisibility VerticalScrollBarVisibility { get; }

        /// <summary>
        /// Is the view using the full panel width/height or has a right/bottom main splitter
        /// </summary>
        bool IsPanelResizeAble { get; }

        /// <summary>
        /// Returns whether focus could be moved to the view, as WPF Focus does.
        /// </summary>
        bool Focus();
    }
}
