/*
 * Keeps the media-management state: the list of selected media, the lazily created media-selection
 * view and an open-media model that is built with this instance as its adapter. Selection changes
 * go through SelectMedia, which swaps the whole list and brackets the swap with a reset event and
 * a changed event. Display requests go to the base class's DoDisplayMedia, either with no
 * workspace or with a chosen target workspace. Workflow steps steer behaviour: activating the view
 * under an examination step clears the summary set, and under a media-selection step refreshes the
 * items.
 */
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Presentation.Controls;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Business.MediaManagement
{
    public sealed class MediaManagementModel : MediaCatalogModelBase, IMediaManagementModel, IOpenMediaModelAdapter, IMediaSelectionWorkflowStepContext
    {
        private readonly IPatientManager _patientManager;
        private readonly MediaManagementLayoutManager _mediaManagementLayoutManager;
        private readonly ISiteManager _siteManager;
        private readonly IWorkflowManager _workflowManager;

        public LayoutableView MediaManagementView { get; private set; }
        private readonly object _lock = new object();
        private readonly List<ISelectedMediaModel> _selectedMediaModels = new List<ISelectedMediaModel>();

        public MediaManagementModel(
            IPatientManager patientManager,
            IMediaManager mediaManager,
            IMediaSummaryGateway mediaSummaryGateway,
            MediaManagementLayoutManager mediaManagementLayoutManager,
            IMediaSessionManager mediaSessionManager,
            IMediaWorkspaceSelectionStrategies selectionStrategies,
            ISiteManager siteManager,
            IFenterixEventAggregator eventAggregator,
            INotificationClient notificationClient,
            IWorkflowManager workflowManager,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
            ILoggerService loggerService,
            TimeoutRunnerFactory timeoutRunnerFactory,
            Func<IOpenMediaModelAdapter, OpenMediaModel> openMediaModelFactory) : base(
                patientManager, mediaManager, mediaSummaryGateway, eventAggregator,
                mediaSessionManager, selectionStrategies, notificationClient, openPatientAndShowMediaWorkflow,
                loggerService, timeoutRunnerFactory)
        {
            _patientManager = patientManager;
            _mediaManagementLayoutManager = mediaManagementLayoutManager;
            _siteManager = siteManager;
            _workflowManager = workflowManager;

            // The factory receives this instance while it is still in its constructor, so the
            // fields above are assigned first and everything the base constructor sets up is
            // already in place.
            OpenMediaModel = openMediaModelFactory(this);
        }

        protected override void OnViewActivated(LayoutableView obj)
        {
            base.OnViewActivated(obj);

            // The two step checks are independent ifs rather than an if/else, so each type test is
            // evaluated on every activation after the base handler has run.
            if (_workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep)
                ClearMediaSummarySet();

            if (_workflowManager.ActiveWorkflowStep is MediaSelectionWorkflowStep)
                TryUpdateItems();
        }

        public bool IsDentalChartFDI => _siteManager.IsDentalChartFDI;

        public bool IsDentalChartADA => _siteManager.IsDentalChartADA;

        public IOpenMediaModel OpenMediaModel { get; }

        public void SelectMedia(IEnumerable<IMediaSummaryContainer> mediaSummaries)
        {
            // Subscribers get the reset before the list is emptied, so they can still read the old
            // selection, and they get the changed event only after the new wrappers are all in
            // place.
            SelectedMediaModelsStateReseted?.Invoke();
            _selectedMediaModels.Clear();
            _selectedMediaModels.AddRange(mediaSummaries.Select(it => new SelectedMediaModel(it)).ToList());

            SelectedMediaModelsChanged?.Invoke();
        }

        public event Action SelectedMediaModelsChanged;

        /// <summary>
        /// Going through SelectMedia with an empty list raises reset, then changed, then this
        /// second reset, so subscribers see two resets per deselect.
        /// </summary>
        public void DeselectAllMedia()
        {
            SelectMedia(new List<IMediaSummaryContainer>());
            SelectedMediaModelsStateReseted?.Invoke();
        }

        public void OpenSuitableWorkspace()
        {
            // Only a workspace flagged as preferred is opened; if none is flagged, or the list is
            // empty, nothing happens.
            var workspaceToOpen = OpenMediaModel.SuitableNewWorkspaces.FirstOrDefault(it => it.IsPrefered);
            if (workspaceToOpen != null)
                OpenMediaModel.Open(workspaceToOpen);
        }
        
        public void OpenPatientSelectionWorkspace()
        {
            // The step is performed only when the workflow manager allows it, so a call in a
            // disallowed state is silently ignored.
            if (_workflowManager.CanPerformWorkflowStep<PatientSelectionWorkflowStep>())
                _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
        }

        public event Action SelectedMediaModelsStateReseted;

        public IEnumerable<ISelectedMediaModel> SelectedMediaModels => _selectedMediaModels;

        public void OpenSelectedMediaInWorkspace(IWorkspaceInfo workspace)
        {
            // The target workspace is passed as an explicit selection, unlike DisplayMedia, which
            // passes null.
            DoDisplayMedia(SelectedMediaModels.Select(it => it.MediaSummary), workspace.TargetWorkspace.AsSelection());
        }

        public override void DisplayMedia(IEnumerable<IMediaSummaryContainer> media)
        {
            // A sequence that is already a list is passed on as is, while any other sequence, such
            // as a lazy LINQ query, is materialized once so it is not enumerated again downstream.
            DoDisplayMedia(media as IList<IMediaSummaryContainer> ?? media.ToList(), null);
        }

        public override bool CanDisplayMedia()
        {
            return true;
        }

        public IEnumerable<IMediaSummaryContainer> SelectedMedia
        {
            get
            {
                // Returns a new list, so a caller's copy does not change when the selection is
                // later replaced.
                return SelectedMediaModels.Select(it => it.MediaSummary).ToList();
            }
        }

        public void ShowMediaSelection()
        {
            // The view is created outside the lock, so two concurrent first calls may each build
            // one, but the second null check lets only the first one be stored.
            if (MediaManagementView == null)
            {
                var mediaManagementView = _mediaManagementLayoutManager.CreateLayoutableView(ContextCategory.MediaManagement, this);
                mediaManagementView.RegisterContextHelp(Help.HelpFilename, Evvovik.MediaManagement.Resources.Properties.Resources.HelpTitle);
                lock (_lock)
                {
                    if (MediaManagementView == null)
                        MediaManagementView = mediaManagementView;
                }
            }

            // The stored view is registered with the layout manager on every call, not only when
            // it is first created.
            _mediaManagementLayoutManager.LayoutManager.RegisterView(MediaManagementView);

            // The media list is reloaded only when it holds no entries, so an existing list is
            // kept when the view is shown again.
            if (this.MediaSummaryListCount < 1)
                UpdateMediaList(true);
        }

        public bool CanShowMediaSelection => _patientManager.CurrentPatientModel != null;

    }
}
