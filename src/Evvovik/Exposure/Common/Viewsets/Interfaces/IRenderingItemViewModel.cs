using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// ViewModel of a viewset item in a non-interactive <see cref="IRenderingViewModel"/> context.
    /// </summary>
    public interface IRenderingItemViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the parent network of view models.
        /// </summary>
        /// <value>The parent.</value>
        IRenderingViewModel Parent { get; set; }

        /// <summary>
        /// Gets the logical name.
        /// </summary>
        /// <value>The logical name.</value>
        string MediaDescriptorLogicalName { get; }

        /// <summary>
        /// Sensor orientation of the item.
        /// </summary>
        /// <value>The sensor orientation.</value>
        SensorOrientation SensorOrientation { get; }

        /// <summary>
        /// Gets the outer boundaries/ frame of the item.
        /// </summary>
        /// <value>The frame.</value>
        Rect Frame { get; }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
        int OrderPosition { get; }

        /// <summary>
        /// An ordered list of anatomic regions.
        /// </summary>
        /// <value>The anatomic regions.</value>
        ObservableCollection<IAnatomicRegion> AnatomicRegions { get; }

        /// <summary>
        /// Gets the image unique identifier.
        /// </summary>
        /// <value>The image unique identifier.</value>
        Guid ImageGuid { get; }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        ImageSource Image { get; }

        /// <summary>
        /// Gets or sets the z-index, which corresponds to queue indices.
        /// </summary>
        /// <value>The z-index.</value>
        int ZIndex { get; set; }

        /// <summary>
        /// Gets the visual frame.
        /// This is the frame from which the visual bounds are computed, i.e. at certain states of operation you wouldn't want the item to jump.
        /// </summary>
        /// <value>The visual frame.</value>
        Rect VisualFrame { get; }

        /// <summary>
        /// Gets or sets a value indicating how long the image has been moved during a drag action.
        /// </summary>
        /// <value>The visual offset.</value>
        Vector VisualOffset { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IRenderingItemViewModel" /> is modified.
        /// </summary>
        /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selectable.
        /// </summary>
        /// <value><c>true</c> if this instance is selectable; otherwise, <c>false</c>.</value>
        bool IsSelectable { get; set; }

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
        /// Gets or sets a value indicating whether this instance is enabled for drop actions.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled for drop; otherwise, <c>false</c>.</value>
        bool AllowDrop { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is drag source.
        /// </summary>
        /// <value><c>true</c> if this instance is drag source; otherwise, <c>false</c>.</value>
        bool IsDragSource { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is drop target.
        /// </summary>
        /// <value><c>true</c> if this instance is drop target; otherwise, <c>false</c>.</value>
        bool IsDropTarget { get; }

        /// <summary>
        /// Called on enter in Drag and Drop action, when this instance is drop target.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="data">The data.</param>
        void DragEnter(ViewsetItemView view, object data);

        /// <summary>
        /// Called on leave in Drag and Drop action, when this instance is drop target.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="data">The data.</param>
        void DragLeave(ViewsetItemView view, object data);

        /// <summary>
        /// Called on drag over in Drag and Drop action, when this instance is drop target.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="data">The data.</param>
        void DragOver(ViewsetItemView view, object data);

        /// <summary>
        /// Proceeds the drop action, when this instance is the drop target.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="data">The data.</param>
        void Drop(ViewsetItemView view, object data);

        /// <summary>
        /// Called on give feedback in Drag and Drop action, when this instance is the drag source.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="data">The data.</param>
        void GiveFeedback(ViewsetItemView view, object data);

        /// <summary>
        /// Sets up the Drag and Drop process when this instance is the drag source.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="data">The data.</param>
        void MouseMove(ViewsetItemView view, object data);

        /// <summary>
        /// Acts on mouse down on this item.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="data">The data.</param>
        void PreviewMouseDown(ViewsetItemView view, object data);

        /// <summary>
        /// Called on continuance of Drag and Drop action when this instance is drag source.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="data">The data.</param>
        void QueryContinueDrag(ViewsetItemView view, object data);
    }
}
