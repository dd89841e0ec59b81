/*
 * Adapts the widget's workspace into an open-media source that holds at most one selected item:
 * the workspace's current frame together with the summary container for its root. The selection is
 * computed once in the constructor and is not recomputed afterwards. When asked to open media, the
 * adapter packs the frame targets, the source workspace and a target-workspace selection strategy
 * into a payload. It hands that payload to the open-patient-and-show-media workflow, and only when
 * the workflow accepts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.MediaDisplay.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget
{
    /// <summary>
    ///  Adapter to get the selected media elements from the media store by using the widget
    /// </summary>
    public class OpenMediaModelToWidgetAdapter : IOpenMediaModelAdapter
    {
        /// <summary>
        /// Used here to find the representative container and passed on into every payload for the
        /// workflow.
        /// </summary>
        private readonly IMediaBaseModelToSummaryHelper _baseToSummaryHelper;
        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
        /// <summary>
        /// Holds either nothing or one entry, fixed at construction.
        /// </summary>
        private readonly IEnumerable<SelectedMediaModelWithFrame> _selectedMediaModels;
        /// <summary>
        /// The workspace the widget lives in; it is also passed as the source in the add-frames
        /// context.
        /// </summary>
        private readonly IMediaWorkspaceModel _workspaceInContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenMediaModelToWidgetAdapter"/> class.
        /// </summary>
        /// <param name="widget">The widget.</param>
        /// <param name="baseToSummaryHelper">The summary helper.</param>
        /// <param name="openPatientAndShowMediaWorkflow">The open patient and show media workflow.</param>
        public OpenMediaModelToWidgetAdapter(Evvovik.Business.MediaDisplay.Widgets.OpenMediaWidget widget,
            IMediaBaseModelToSummaryHelper baseToSummaryHelper,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow)
        {
            _baseToSummaryHelper = baseToSummaryHelper;
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;

            _workspaceInContext = widget.Context;
            // Without a workspace or a current frame there is nothing to offer, so the selection
            // stays empty and the later fields are not needed.
            if (_workspaceInContext == null || _workspaceInContext.CurrentMediaFrame == null)
            {
                _selectedMediaModels = Enumerable.Empty<SelectedMediaModelWithFrame>();
                return;
            }

            var frameModel = _workspaceInContext.CurrentMediaFrame;
            // The container is resolved from the frame's MediaRoot, so the selected item describes
            // the root media rather than the frame alone.
            IMediaSummaryContainer containerForRepresentative =
                baseToSummaryHelper.GetMediaContainerForRepresentative(frameModel.MediaRoot);

            _selectedMediaModels = new SelectedMediaModelWithFrame(frameModel, containerForRepresentative).AsEnumerable();
        }

        #region IOpenMediaModelAdapter Members

        /// <inheritdoc/>
        public IEnumerable<ISelectedMediaModel> SelectedMediaModels
        {
            // Returns the same sequence on every call, because nothing updates it after
            // construction.
            get { return _selectedMediaModels; }
        }

        /// <inheritdoc/>
        public void OpenSelectedMediaInWorkspace(IWorkspaceInfo workspace)
        {
            AddFramesContext context = CreateAddFramesContext();

            // The target workspace chosen by the caller becomes the strategy that decides where
            // the frames are shown.
            IMediaWorkspaceSelectionStrategy selectionStrategy = workspace.TargetWorkspace.AsSelection();
            var payload = new DisplayFramePayload(_baseToSummaryHelper, context, selectionStrategy);

            // The workflow itself decides whether the payload is acceptable; when CanExecute is
            // false, the call does nothing and gives no signal.
            if (_openPatientAndShowMediaWorkflow.CanExecute(payload))
            {
                _openPatientAndShowMediaWorkflow.Execute(payload);
            }
        }

        /// <summary>
        /// Creates the add frames context.
        /// </summary>
        /// <returns>the created add context</returns>
        private AddFramesContext CreateAddFramesContext()
        {
            // Only frame targets that are not null are passed on, so an empty selection yields an
            // empty list; the trailing false is passed through unchanged to AddFramesContext.
            return new AddFramesContext(
                _selectedMediaModels
                    .Select(it => it.MediaFrameModel.Target)
                    .Where(it => it != null)
                    .ToList(),
                _workspaceInContext,
                false);
        }

        /// <inheritdoc/>
        public event Action SelectedMediaModelsChanged = () => { };

        #endregion
    }
}
