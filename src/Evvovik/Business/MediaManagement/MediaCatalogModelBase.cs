/*
 * Keeps a patient's media summary set and reloads it when something marks it stale. Workspace
 * changes, a filter flag, a patient-registration event and media notifications each set `_isDirty`
 * and call `UpdateMediaList`. That call starts the timeout runner only while the flag is set. The
 * runner's callback fetches the set for the current patient and replaces `_mediaSummarySet`, then
 * raises `MediaSummaryListChanged`. The flag is cleared only after a successful fetch. Subclasses
 * decide how to display media and react to view activation, and they hand selections to
 * `DoDisplayMedia`, which runs the open-patient workflow.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Events;

namespace Evvovik.Business.MediaManagement
{
    public abstract class MediaCatalogModelBase : NotifyPropertyChangedBase, IMediaCatalogModelBase
    {
        private readonly IPatientManager _patientManager;
        private readonly IMediaManager _mediaManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
        /// <summary>
        /// Created in the constructor around `TimeoutMediaCallack`. `UpdateMediaList` is the only
        /// caller of its `Run`.
        /// </summary>
        private readonly TimeoutRunner _mediaUpdateRunner;
        /// <summary>
        /// True while the shown set may be out of date. Every trigger sets it, and only
        /// `TimeoutMediaCallack` clears it, after a successful fetch for a patient.
        /// </summary>
        private bool _isDirty;
        private ILogger _logger;

        /// <summary>
        /// Starts as an empty delegate, so `UpdateMediaSummarySet` can raise it with no
        /// subscribers, and `Dispose` can drop subscribers by restoring one.
        /// </summary>
        public event Action MediaSummaryListChanged = () => { };

        protected MediaCatalogModelBase(
            IPatientManager patientManager,
            IMediaManager mediaManager,
            IMediaSummaryGateway mediaSummaryGateway,
            IFenterixEventAggregator eventAggregator,
            IMediaSessionManager mediaSessionManager,
            IMediaWorkspaceSelectionStrategies selectionStrategies,
            INotificationClient notificationClient,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
            ILoggerService loggerService,
            TimeoutRunnerFactory timeoutRunnerFactory)
        {
            _patientManager = patientManager;
            _mediaManager = mediaManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSessionManager = mediaSessionManager;
            _selectionStrategies = selectionStrategies;
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
            _logger = loggerService.GetLogger(GetType());

            _mediaUpdateRunner = timeoutRunnerFactory.Create(TimeoutMediaCallack, 500, 3000);

            // Runs `OnViewActivated` on the UI thread on every workspace change. The base does
            // nothing there; subclasses decide whether to clear or reload.
            eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>()
                .Subscribe(OnViewActivated, FenterixThreadOption.UIThread);

            // Toggling the deleted-data filter, a registration change and an insourcing
            // notification pass true to `Run`. The other notifications below pass the default
            // false.
            VelnoLin.Business.MediaManagement.MediaFilter.ShowDeletedDataChanged += p =>
            {
                _isDirty = true;
                UpdateMediaList(true);
            };

            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(_ =>
            {
                _isDirty = true;
                UpdateMediaList(true);
            }, FenterixThreadOption.UIThread);

            notificationClient.RegisterFor<VelnoLin.Business.MediaManagement.Contracts.Events.MediaInsourcedNotification>(n =>
            {
                _isDirty = true;
                UpdateMediaList(true);
            });

            // These handlers mark the set dirty no matter which patient the event concerns. The
            // next fetch still loads only the current patient's summaries.
            notificationClient.RegisterFor<AcquisitionFinishedNotification>(
                n =>
                {
                    _isDirty = true;
                    UpdateMediaList();
                });

            notificationClient.RegisterFor<ImportFinishedNotification>(
                n =>
                {
                    _isDirty = true;
                    UpdateMediaList();
                });

            notificationClient.RegisterFor<VelnoLin.Business.MediaManagement.Contracts.Events.PreviewImageGeneratedNotification>(
                n =>
                {
                    // A preview image for another patient, or a notification with no patient guid,
                    // leaves the set and the flag untouched.
                    if (!IsCurrentPatientAffected(n.PatientGuid))
                        return;

                    _isDirty = true;
                    UpdateMediaList();
                });

            notificationClient.RegisterFor<VelnoLin.Data.Notifications.Dto.V1.Media.MediaChangedNotification>(
                n =>
                {
                    // Reloads only when a patient is open and the changed media belongs to it.
                    // `FindingAddedNotification` below uses the same test.
                    if (patientManager.CurrentPatientModel != null && n.PatientGuid == patientManager.CurrentPatientModel.Guid)
                    {
                        _isDirty = true;
                        UpdateMediaList();
                    }
                });

            notificationClient.RegisterFor<VelnoLin.Business.MediaManagement.Contracts.Events.MediaDeleteNotification>(
                n =>
                {
                    _isDirty = true;
                    UpdateMediaList();
                });

            notificationClient.RegisterFor<VelnoLin.Business.MediaManagement.Contracts.Events.HideMediaNotification>(
                n =>
                {
                    _isDirty = true;
                    UpdateMediaList();
                });
                
            notificationClient.RegisterFor<VelnoLin.Business.MediaManagement.Contracts.Events.MediaMovedNotification>(
                n =>
                {
                    _isDirty = true;
                    UpdateMediaList();
                }); 

            notificationClient.RegisterFor<FindingAddedNotification>(
                n =>
                {
                    if (patientManager.CurrentPatientModel != null && n.PatientGuid == patientManager.CurrentPatientModel.Guid)
                    {
                        _isDirty = true;
                        UpdateMediaList();
                    }
                });
        }

        /// <summary>
        /// Needs both a guid and an open patient: null, or no open patient, gives false, and
        /// otherwise the guids must match.
        /// </summary>
        private bool IsCurrentPatientAffected(Guid? updatedPatientGuid)
        {
            return updatedPatientGuid != null && _patientManager.CurrentPatientModel != null
                                              && _patientManager.CurrentPatientModel.Guid == updatedPatientGuid;
        }

        /// <summary>
        /// Counts the current set, so it is 0 while the `EmptyMediaSummarySet` placeholder is held.
        /// </summary>
        public int MediaSummaryListCount => _mediaSummarySet.Summaries.Count;

        public IMediaSummarySet MediaSummaryList => _mediaSummarySet;

        /// <summary>
        /// Holds a placeholder rather than null, so the count and list properties can be read
        /// before the first fetch.
        /// </summary>
        IMediaSummarySet _mediaSummarySet = new EmptyMediaSummarySet();

        internal IPatientModel CurrentPatient => _patientManager.CurrentPatientModel;

        protected IMediaSessionManager MediaSessionManager => _mediaSessionManager;

        #region abstract
        public abstract void DisplayMedia(IEnumerable<IMediaSummaryContainer> media);

        public abstract bool CanDisplayMedia();
        #endregion

        #region manager calls
        /// <summary>
        /// Called from the outside to ask for an update
        /// </summary>
        public void TryUpdateItems()
        {
            // Does nothing unless some earlier trigger left `_isDirty` set; an unchanged set is
            // not fetched again.
            UpdateMediaList(true);
        }

        internal IPatientModel OpenPatient(Guid patientGuid)
        {
            return _patientManager.TryGetPatient(patientGuid, false);
        }

        internal IMediaBaseModel LoadMediaModel(Guid guid)
        {
            return _mediaManager.GetMediaModel<IMediaBaseModel>(guid);
        }

        internal bool CheckMediumExists(int mediaId)
        {
            return _mediaManager.DoesMediumExist(mediaId);
        }
        #endregion

        #region private helpers
        internal void UpdateMediaList(bool updateImmediately = false)
        {
            // Guards every trigger, so after a successful fetch the runner is not started again
            // until something marks the set dirty.
            if(_isDirty)
            {
                _mediaUpdateRunner.Run(updateImmediately);
            }
        }

        protected void ClearMediaSummarySet()
        {
            // Skips replacing an empty set with another empty one, which would raise
            // `MediaSummaryListChanged` again for no change.
            if (_mediaSummarySet is EmptyMediaSummarySet)
                return;

            // get ui updated
            _isDirty = true;
            // Replaces the set at once, without the runner. The flag set above makes the next
            // `UpdateMediaList` or `TryUpdateItems` fetch again.
            UpdateMediaSummarySet(new EmptyMediaSummarySet());
        }

        protected virtual void OnViewActivated(LayoutableView obj)
        {
        }

        /// <summary>
        /// Empties the list and lets go of the listeners of its changes.
        /// </summary>
        public virtual void Dispose()
        {
            // Raises `MediaSummaryListChanged` once more if a set was held, and only then replaces
            // the event with an empty delegate.
            ClearMediaSummarySet();
            MediaSummaryListChanged = () => { };
        }

        protected void DoDisplayMedia(IEnumerable<IMediaSummaryContainer> selectedMediaContainers,
                                      IMediaWorkspaceSelectionStrategy mediaWorkspaceSelectionStrategy = null)
        {
            // With no strategy given, `OpenThenCatalog` is used.
            if (mediaWorkspaceSelectionStrategy == null)
                mediaWorkspaceSelectionStrategy = _selectionStrategies.OpenThenCatalog;

            var media = new DisplayMediaPayload(selectedMediaContainers, mediaWorkspaceSelectionStrategy);
            // When the workflow refuses the payload, the media are not shown, and callers are not
            // told.
            if (_openPatientAndShowMediaWorkflow.CanExecute(media))
            {
                _openPatientAndShowMediaWorkflow.Execute(media);
            }
        }

        private void TimeoutMediaCallack()
        {
            // With no patient open, the set is emptied but `_isDirty` stays true, so the next
            // trigger tries again.
            if (_patientManager.CurrentPatientModel == null)
            {
                UpdateMediaSummarySet(new EmptyMediaSummarySet());
            }
            else
            {
                try
                {
                    UpdateMediaSummarySet(_mediaSummaryGateway.GetSummarySet(_patientManager.CurrentPatientModel));
                }
                catch (VelnoLin.Tools.Exceptions.FenterixInvalidOperationException ex)
                {
                    UpdateMediaSummarySet(new EmptyMediaSummarySet());
                    _logger.ErrorFormat("Could not update mediasummary set. Exception: {0} Stacktrace: {1}",
                        ex.Message, ex.StackTrace);
                    return;
                }

                // Reached only after a successful fetch for an open patient.
                _isDirty = false;
            }
        }

        private void UpdateMediaSummarySet(IMediaSummarySet value)
        {
            _mediaSummarySet = value;
            // Raised on every replacement, even when the new set is empty like the old one.
            MediaSummaryListChanged?.Invoke();
        }

        #endregion
    }
}
