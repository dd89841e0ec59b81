/*
 * Command widget whose execution only sets ShowSelectableFrameTypes to true, so a choice of frame
 * types can be shown. The frame change itself happens when ChangeMediaView is called with the
 * chosen type. It works against workspaces implementing IDynamicMediaWorkspaceBase. CanChangeView
 * asks such a workspace whether its current frame can become a given type. The command is enabled
 * only while the choice is not already shown and at least one of ten listed frame types is
 * possible for the current frame.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.MediaDisplay.Contracts.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.MediaDisplay.Widgets
{
    public class ChangeMediaFrameTypeWidget : CommandWidgetModelBase<IMediaWorkspaceModel>, IChangeMediaFrameTypeWidgetModel
    {
        private bool _showSelectableFrameTypes;
        public ChangeMediaFrameTypeWidget(WidgetCategoryModel category) : base(SidexisWidgetIds.ChangeMediaFrameType, category)
        {
        }

        #region Event Handlers

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion Event Handlers

        #region Implementation of IChangeMediaFrameTypeWidgetModel

        public bool ShowSelectableFrameTypes   
        {
            get => _showSelectableFrameTypes;
            set => PropertyChanged.CompareSetRaiseProperty(ref _showSelectableFrameTypes, value, () => ShowSelectableFrameTypes);
        }

        /// <summary>
        /// Null when there is no context.
        /// </summary>
        public MFType CurrentMediaFrameChangeType => Context?.GetValueOrDefault(i => i.CurrentMediaFrame.GetMFType());

        private IDynamicMediaWorkspaceBase DynamicMediaWorkspace => Context as IDynamicMediaWorkspaceBase;

        public bool CanChangeView(MFType mediaFrameChangeType)
        {
            // False when the context is missing or is not a dynamic media workspace.
            return DynamicMediaWorkspace?.CanChangeMediaFrame(DynamicMediaWorkspace.CurrentMediaFrame, mediaFrameChangeType) ?? false;
        }

        public void ChangeMediaView(MFType mediaFrameChangeType)
        {
            // Does nothing for other context types. After a change, the command state is refreshed
            // so CanExecuteCommand is re-evaluated against the new frame.
            DynamicMediaWorkspace.InvokeOnInstanceIfNotNull(i =>
            {
                i.ChangeMediaFrame(i.CurrentMediaFrame, mediaFrameChangeType);
                UpdateWidgetCommand?.InvokeIfNotNull();
            });
        }

        #endregion Implementation of IChangeMediaFrameTypeWidgetModel

        #region Overrides of WidgetModelBase<IMediaWorkspaceModel>
        public override bool IsReadyForContext(IMediaWorkspaceModel context)
        {
            return base.IsReadyForContext(context) && context is IDynamicMediaWorkspaceBase;
        }
        #endregion Overrides of WidgetModelBase<IMediaWorkspaceModel>

        #region Overrides of CommandWidgetModelBase<IMediaWorkspaceModel>
        protected override bool CanExecuteCommand()
        {
            var mediaframe = Context?.GetValueOrDefault(i => i.CurrentMediaFrame);
            // Disabled while the choice is already shown or when the workspace has no current
            // frame.
            if (ShowSelectableFrameTypes || mediaframe == null) { return false; }

            // The direct cast assumes the context is an IDynamicMediaWorkspaceBase, the type
            // IsReadyForContext requires.
            var imageWorkspace = (IDynamicMediaWorkspaceBase) Context;

            // Short-circuits: the types are tried in this order, and the result is true at the
            // first one the current frame can change to.
            return imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.PlanarSliceTSA)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.PlanarSliceLSA)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.PlanarCephFrontalAP)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.PlanarCephFrontalPA)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.PlanarCephLateral)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.PlanarSliceAxial)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.PlanarSliceCoronal)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.PlanarSliceSagittal)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.Perspective3D)
                   || imageWorkspace.CanChangeMediaFrame(mediaframe, MFTypes.Panorama);
        }

        protected override void ExecuteCommand()
        {
            // The command becomes enabled again only after ShowSelectableFrameTypes is set back to
            // false.
            ShowSelectableFrameTypes = true;
        }

        #endregion Overrides of CommandWidgetModelBase<IMediaWorkspaceModel>
    }
}
