using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// ViewModel of a viewset instance underlying an image.
    /// </summary>
    /// <seealso cref="INotifyPropertyChanged" />
    /// <seealso cref="IRenderingViewModel" />
    public interface IInstanceViewModel: IRenderingViewModel
    {
        /// <summary>
        /// Gets the time stamp of the creation.
        /// </summary>
        /// <value>The creation time stamp.</value>
        DateTime CreationTimeStamp { get; }

        /// <summary>
        /// Gets or sets the last time this was used.
        /// </summary>
        /// <value>The last usage.</value>
        DateTime LastUsageTimeStamp { get; set; }

        /// <summary>
        /// Gets the icon of this rendering of a viewset instance.
        /// </summary>
        /// <value>The icon.</value>
        ImageSource Icon { get; }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        IInstanceItemViewModel SelectedViewsetItem { get; set; }

        /// <summary>
        /// Gets a value indicating whether any movement is ongoing.
        /// </summary>
        /// <value><c>true</c> if movement is ongoing; otherwise, <c>false</c>.</value>
        bool IsMovementOngoing { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is moving.
        /// </summary>
        /// <value><c>true</c> if this instance is moving; otherwise, <c>false</c>.</value>
        bool IsMoving { get; }

        /// <summary>
        /// Gets the context menu.
        /// </summary>
        /// <value>The context menu.</value>
        ContextMenu ContextMenu { get; }

        /// <summary>
        /// Gets the command commanding to go to the next viewset item.
        /// </summary>
        /// <value>The next item.</value>
        IFenterixUICommand GoToNextItem { get; }

        /// <summary>
        /// Gets the command commanding to go to the previous viewset item.
        /// </summary>
        /// <value>The previous item.</value>
        IFenterixUICommand GoToPreviousItem { get; }

        /// <summary>
        /// Gets or sets the total size of the underlying image.
        /// </summary>
        /// <value>The size.</value>
        new Size TotalSize { get; set; }

        /// <summary>
        /// Gets the viewset items.
        /// </summary>
        /// <value>The viewset items.</value>
        IReadOnlyList<IInstanceItemViewModel> ViewsetItems { get; }

        /// <summary>
        /// Defines context menu for this instance.
        /// </summary>
        /// <param name="contextMenu">The context menu.</param>
        /// <param name="overwrite">if set to <c>true</c> the existing context menu is overwritten; otherwise new elements are appended.</param>
        void DefineContextMenu(ContextMenu contextMenu, bool overwrite);

        /// <summary>
        /// Generates to context menu for this instance.
        /// </summary>
        /// <param name="source">The source. This is set to <see cref="IInstanceViewModel"/></param>
        /// <param name="recreate">if set to <c>true</c> the context menu is recreated.</param>
        void GenerateContextMenu(object source, bool recreate);
    }
}
