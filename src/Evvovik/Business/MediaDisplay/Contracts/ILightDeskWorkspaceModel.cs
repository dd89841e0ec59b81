using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Types;
using VelnoLin.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// The light desk: a workspace whose frames and placeholders the user places and scales freely, or a layout
    /// template arranges, at once or on every change while AutoRequestLayout is on.
    /// </summary>
    public interface ILightDeskWorkspaceModel : IDynamicMediaWorkspaceBase, IMaximizableFrameHost
    {
        bool AutoRequestLayout { get; set; }

        IPlaceholderModel CurrentPlaceholder { get; set; }

        /// <summary>
        /// The size of the visible part of the workspace, which the layout fills.
        /// </summary>
        Size VisibleSize { get; set; }

        /// <summary>
        /// Set while the view shows an overlay above the light desk.
        /// </summary>
        bool IsOverlayInUse { get; set; }

        /// <summary>
        /// The frames and placeholders of the light desk.
        /// </summary>
        IList<IIdentifyable> GetItems();

        void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor);

        void Remove(IEnumerable<IPlaceholderModel> placeholdersToRemove);

        void ScaleFrame(IMediaFrameModel frame, double delta);

        void ScalePlaceholder(IPlaceholderModel placeholder, double delta);

        void SetFramePosition(IMediaFrameModel frame, double x, double y);

        void SetPlaceholderPosition(IPlaceholderModel placeholder, double x, double y);

        /// <summary>
        /// Tells the light desk that the user has moved or scaled an element; this switches automatic layout off.
        /// </summary>
        void ElementEdited();

        void SetLayout(ILightDeskLayoutTemplate layoutTemplate);

        void RequestLayout();

        IFenterixReadOnlyList<IPlaceholderModel> Placeholders { get; }

        bool IsClosing { get; }

        bool IsFrameInViewsetMode(IMediaFrameModel frame);

        bool CanFramePerformViewsetRetake(IMediaFrameModel frame);

        bool IsViewsetOpened(IScanModel scanModel);

        IScanModel TryGetViewsetScanModel(IMediaFrameModel frame);
    }
}
