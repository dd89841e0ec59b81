using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// ViewModel of a viewset in a non-interactive context.
    /// </summary>
    public interface IRenderingViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the media descriptor logical name.
        /// </summary>
        /// <value>The media descriptor logical name.</value>
        string AssociatedMediaDescriptorName { get; }

        /// <summary>
        /// Gets or sets a value indicating whether fit to ROI is enabled.
        /// </summary>
        /// <value><c>true</c> if fit to roi is enabled; otherwise, <c>false</c>.</value>
        bool IsFitToRoiEnabled { get; set; }

        /// <summary>
        /// Gets the total size of the viewset.
        /// </summary>
        /// <value>The size.</value>
        Size TotalSize { get; }

        /// <summary>
        /// Gets the visually adjusted size of the viewset.
        /// Frame of this view may change without having the underlaying image changed.
        /// </summary>
        /// <value>The size.</value>
        Size AdjustedSize { get; }

        /// <summary>
        /// Gets the visual size.
        /// Adds a border offset (if required) to the adjusted size.
        /// </summary>
        /// <value>The visual size.</value>
        Size VisualSize { get; }

        /// <summary>
        /// Gets the ViewModel of the viewset items.
        /// </summary>
        /// <value>The ViewModel of the viewset items.</value>
        IReadOnlyList<IRenderingItemViewModel> ViewsetItems { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IRenderingViewModel" /> is modified.
        /// </summary>
        /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Gets a value indicating whether this viewset is modified.
        /// </summary>
        /// <value><c>true</c> if this viewset is modified; otherwise, <c>false</c>.</value>
        bool IsViewsetModified { get; }

        /// <summary>
        /// Gets or sets a value indicating whether rendering for icon is enabled.
        /// </summary>
        /// <value><c>true</c> if icon rendering is enabled; otherwise, <c>false</c>.</value>
        bool IsIconRendering { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether rendering for preview is enabled.
        /// </summary>
        /// <value><c>true</c> if preview rendering is enabled; otherwise, <c>false</c>.</value>
        bool IsPreviewRendering { get; set; }

        /// <summary>
        /// Resets the modified flags.
        /// </summary>
        void ResetModifiedFlags();
        
        /// <summary>
        /// Rearranges the drag indices.
        /// </summary>
        void RearrangeZIndices();

        /// <summary>
        /// Starts movement of a viewset item by dragging and dropping.
        /// </summary>
        /// <param name="listBoxItem">The list box item.</param>
        /// <param name="viewsetItem">The viewset item.</param>
        /// <param name="data">The data.</param>
        void StartMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data);

        /// <summary>
        /// Moves the specified viewset item.
        /// </summary>
        /// <param name="listBoxItem">The list box item.</param>
        /// <param name="viewsetItem">The viewset item.</param>
        /// <param name="data">The data.</param>
        void Move(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data);

        /// <summary>
        /// Stops the movement of a viewset item by dragging and dropping.
        /// </summary>
        /// <param name="listBoxItem">The list box item.</param>
        /// <param name="viewsetItem">The viewset item.</param>
        /// <param name="data">The data.</param>
        void StopMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data);
    }
}
