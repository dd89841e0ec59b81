/*
 * Gallery variant of the media catalog model. It hands media to whatever workspace is current, and
 * it reacts to workspace changes by the active workflow step. `DisplayMedia` finds the current
 * workspace's data target through `MediaGalleryVisibilityController.GetDataTarget`, and it asks
 * that target whether it accepts the media before passing them to the base's `DoDisplayMedia`.
 * `CanDisplayMedia` makes the same lookup without throwing. On activation it empties the set in a
 * media-selection step and asks for a reload in an examination step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Business.MediaManagement
{
    public class MediaGalleryModel : MediaCatalogModelBase, IMediaGalleryModel
    {
        /// <summary>
        /// Read only in `OnViewActivated`, to see which workflow step is active.
        /// </summary>
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// Source of `CurrentWorkspace` for both display methods.
        /// </summary>
        private readonly ILayoutManager _layoutManager;

        public MediaGalleryModel(IPatientManager patientManager,
                                 IMediaManager mediaManager,
                                 IMediaSummaryGateway mediaSummaryGateway,
                                 IFenterixEventAggregator eventAggregator,
                                 IMediaWorkspaceSelectionStrategies selectionStrategies,
                                 IMediaSessionManager mediaSessionManager,
                                 INotificationClient notificationClient,
                                 IWorkflowManager workflowManager,
                                 ILayoutManager layoutManager,
                                 OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
                                 ILoggerService loggerService,
                                 TimeoutRunnerFactory timeoutRunnerFactory)
            : base(patientManager,
                   mediaManager,
                   mediaSummaryGateway,
                   eventAggregator,
                   mediaSessionManager,
                   selectionStrategies,
                   notificationClient,
                   openPatientAndShowMediaWorkflow,
                   loggerService,
                   timeoutRunnerFactory)
        {
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
        }

        /// <summary>
        /// Set to false just before media are handed on for display.
        /// </summary>
        public bool IsFocusWithin { get; set; }

        // because the model is not resolved per dependency injection but shared over all layoutable model instances, we can nor pass the layoutablemodel in
        // constructor or find another way to determine the current instance ... (maybe we could use windowId?) ...
        public override void DisplayMedia(IEnumerable<IMediaSummaryContainer> media)
        {
            // Materializes the sequence once, because it is read by both `CanAdd` and
            // `DoDisplayMedia`; a list is used as it is.
            var mediaList = media as IList<IMediaSummaryContainer> ?? media.ToList();
            var layoutableView = _layoutManager.CurrentWorkspace;
            // Assumes CurrentWorkspace is set and its view model is an IDataTarget; call CanDisplayMedia
            // first or this throws.
            var dataTarget = MediaGalleryVisibilityController.GetDataTarget(layoutableView);

            // When the target rejects the media, nothing changes, not even `IsFocusWithin`.
            if (dataTarget.CanAdd(mediaList) == false)
                return;

            IsFocusWithin = false;

            DoDisplayMedia(mediaList);
        }

        public override bool CanDisplayMedia()
        {
            var currentWorkspace = _layoutManager.CurrentWorkspace;
            // Needs both an open workspace and a view model that accepts media. This is the check
            // `DisplayMedia` relies on.
            return currentWorkspace != null && MediaGalleryVisibilityController.GetDataTarget(currentWorkspace) != null;
        }

        protected override void OnViewActivated(LayoutableView obj)
        {
            base.OnViewActivated(obj);

            if (_workflowManager.ActiveWorkflowStep is MediaSelectionWorkflowStep)
            {
                // The step checks are separate `if`s. A step of neither type leaves the set
                // untouched.
                ClearMediaSummarySet();
            }
            if (_workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep)
            {
                // Loads only if the set is dirty. After a clear in a media-selection step it is
                // dirty, so entering examination fetches again.
                TryUpdateItems();
            }
        }
    }
}
