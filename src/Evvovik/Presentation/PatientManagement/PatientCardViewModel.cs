/*
 * Presents a patient card: it copies a chosen patient's demographic fields into change-notifying
 * properties, builds preview items for that patient's most recent media through a DataLoader, and
 * offers to restore the patient's latest saved media session. SetTargetPatient is the entry point:
 * it unhooks the old patient, blanks every field, refreshes the session button, then fills the
 * data and either reuses or starts a preview load. Preview lists are cached per patient guid.
 * Media notifications, import completion, patient registration changes and the deleted-data filter
 * drop cache entries so the next load reflects the change. Notification callbacks are marshalled
 * onto the UI dispatcher before they touch the bound collections, and EndStopNotificationAndEvents
 * cancels any preview load still running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Presentation.Common;
using ImageHelper = VelnoLin.Presentation.Common.ImageHelper;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.MediaSession;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// <para>
    /// IMPORTANT notes about the semantics of the PatientCardViewModel
    /// </para>
    /// <para>
    /// Bindable Properties:
    /// Except for "Preview Images" all properties are accessible but not intended to bind and may be removed. 
    /// Preview Images property are bindable to any Controls "GenericItemSource" property.
    /// </para>
    /// <para>
    /// Function: Stop "work"
    /// EndStopNotificationAndEvents: Cancel loading of the preview images
    /// </para>
    /// <para>
    /// Function: Start
    /// SetTargetPatient: Begin to load corresponding data
    /// </para>
    /// </summary>
    public class PatientCardViewModel : ViewModelBase, IPatientCardViewModel
    {
        public IPatientManagementModel Model { get; set; }

        /// <summary>
        /// LastImage and GenderImage are plain get/set pairs that raise no change notification,
        /// unlike the private setters below.
        /// </summary>
        public ImageSource LastImage
        {
            get { return _lastImage; }
            set { _lastImage = value; }
        }

        public ImageSource PatientImage
        {
            get { return _patientImage; }
            private set
            {
                // The equality check suppresses redundant PropertyChanged; SetTargetPatient first
                // sets null, then InitializeData assigns either the patient's picture or the
                // sex-based icon.
                if (Equals(_patientImage, value)) return;
                _patientImage = value;
                RaisePropertyChanged(() => PatientImage);
            }
        }

        public ImageSource GenderImage
        {
            get { return _genderImage; }
            set { _genderImage = value; }
        }

        public string Birthday
        {
            get { return _birthday; }
            private set
            {
                // Like every other private setter here, assigning an unchanged value raises
                // nothing, so SetTargetPatient blanking an already empty field stays silent.
                if (_birthday == value) return;
                _birthday = value;
                RaisePropertyChanged(() => Birthday);
            }
        }

        public string Birthplace
        {
            get { return _birthplace; }
            private set
            {
                if (_birthplace == value) return;
                _birthplace = value;
                RaisePropertyChanged(() => Birthplace);
            }
        }

        public string InternalCardId
        {
            get { return _internalCardId; }
            private set
            {
                if (_internalCardId == value) return;
                _internalCardId = value;
                RaisePropertyChanged(() => InternalCardId);
                // DisplayId is computed from both ids, so each id setter also raises it; without
                // this a bound display id would keep showing its old value.
                RaisePropertyChanged(() => DisplayId);
            }
        }

        public string ExternalCardId
        {
            get { return _externalCardId; }
            private set
            {
                if (_externalCardId == value) return;
                _externalCardId = value;
                RaisePropertyChanged(() => ExternalCardId);
                RaisePropertyChanged(() => DisplayId);
            }
        }


        public string DisplayId
        {
            get
            {
                // The internal id wins when non-empty: internal "" and external "E7" yields "E7",
                // internal "A1" and external "E7" yields "A1", and both null or empty yields an
                // empty string.
                if (!string.IsNullOrEmpty(InternalCardId)) return InternalCardId;
                if (!string.IsNullOrEmpty(ExternalCardId)) return ExternalCardId;
                return string.Empty;
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            private set
            {
                if (_firstName == value) return;
                _firstName = value;
                RaisePropertyChanged(() => FirstName);
            }
        }

        public string LastName
        {
            get { return _lastName; }
            private set
            {
                if (_lastName == value) return;
                _lastName = value;
                RaisePropertyChanged(() => LastName);
            }
        }

        public Sex? Gender
        {
            get { return _sex; }
            private set
            {
                if (_sex == value) return;
                _sex = value;
                RaisePropertyChanged(() => Gender);
            }
        }

        public string InsuranceNumber
        {
            get { return _insuranceNumber; }
            private set
            {
                if (_insuranceNumber == value) return;
                _insuranceNumber = value;
                RaisePropertyChanged(() => InsuranceNumber);
            }
        }

        public string AttendingDoctor
        {
            get { return _attendingDoctor; }
            private set
            {
                if (_attendingDoctor == value) return;
                _attendingDoctor = value;
                RaisePropertyChanged(() => AttendingDoctor);
            }
        }

        public string EntryDate
        {
            get { return _entryDate; }
            private set
            {
                if (_entryDate == value) return;
                _entryDate = value;
                RaisePropertyChanged(() => EntryDate);
            }
        }

        public string LatestMediaDate
        {
            get
            {
                DateTime dt;
                // The getter normalises: text that DateTime.TryParse rejects in the current
                // culture, a null field included, or a date on DateTime.MaxValue's day is replaced
                // by an empty string and written back to the field without raising
                // PropertyChanged.
                if (!DateTime.TryParse(_latestMediaDate, out dt) || dt.Date == DateTime.MaxValue.Date)
                {
                    _latestMediaDate = string.Empty;
                }
                return _latestMediaDate;
            }
            private set
            {
                if (_latestMediaDate == value) return;
                _latestMediaDate = value;
                RaisePropertyChanged(() => LatestMediaDate);
            }
        }

        public bool ArePreviewImagesLoading
        {
            get { return _arePreviewImagesLoading; }
            private set
            {
                if (_arePreviewImagesLoading == value) return;
                _arePreviewImagesLoading = value;
                RaisePropertyChanged(() => ArePreviewImagesLoading);
            }
        }

        public bool IsImageLoading
        {
            get { return _isImageLoading; }
            private set
            {
                if (_isImageLoading == value) return;
                _isImageLoading = value;
                RaisePropertyChanged(() => IsImageLoading);
            }
        }

        /// <summary>
        /// The collection instance never changes; bindings see updates only through its
        /// collection-changed events as it is cleared and refilled.
        /// </summary>
        public ObservableCollection<AccordionItemViewModel> LatestPreviewImages
        {
            get { return _latestPreviewImages; }
        }

        public ObservableCollection<Threshold> TimespanThresholds
        {
            get { return _timespanThresholds; }
        }

        /// <summary>
        /// There is no notification in the setter; UpdateLastSessionIfNeccessary raises
        /// PropertyChanged for this and its dependent properties explicitly once it has decided the
        /// value.
        /// </summary>
        public Visibility RestoreLastSessionVisibility { get; private set; }

        public Visibility InvertedRestoreLastSessionVisibility
        {
            get
            {
                // Any value other than Visible, Hidden included, maps to Visible here.
                return RestoreLastSessionVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public ImageSource RestoreLastSessionPreviewImage
        {
            get
            {
                // Falls back to the default image when no session is known or it has no preview
                // path; the repository is queried every time the getter runs.
                if (_lastSession != null && _lastSession.PreviewFilePath != null)
                {
                    return _imageRepository.GetPreviewImage(_lastSession.PreviewFilePath);
                }
                return _defaultImage;
            }
        }

        public string LastSessionName
        {
            get
            {
                // Null, empty or whitespace-only titles show the untitled resource string instead.
                return _lastSession?.Title != null && !string.IsNullOrWhiteSpace(_lastSession.Title) ? _lastSession.Title : Evvovik.Sidexis.Common.Resources.Properties.Resources.Title_Untitled;
            }
        }

        public string LastSessionDate
        {
            get
            {
                // Shows whichever of the creation and last-modified timestamps is later, formatted
                // in the current culture; e.g. created on the 1st and modified on the 3rd shows
                // the 3rd.
                return _lastSession == null ? string.Empty : (_lastSession.CreationTimeStamp < _lastSession.LastModified ? _lastSession.LastModified : _lastSession.CreationTimeStamp).ToString(CultureInfo.CurrentCulture);
            }
        }

        public string LastSessionTooltip
        {
            get
            {
                // Anonymous sessions get no tooltip, even when they carry a title.
                return _lastSession != null && !_lastSession.IsAnonymousSession ? _lastSession.Title : string.Empty;
            }
        }

        private ImageSource DummyImage
        {
            get
            {
                // With no patient the generic icon is used; otherwise the patient's Sex selects
                // the male, female or generic icon, and any value outside the listed cases also
                // falls back to the generic icon.
                if (_patient == null) return _dummyImage;
                _dummyImageGender = _patient.Sex;
                switch (_dummyImageGender)
                {
                    case Sex.Male:
                        return _maleImage;
                    case Sex.Female:
                        return _femaleImage;
                    case Sex.Unknown:
                        return _dummyImage;
                }
                return _dummyImage;
            }
        }

        /// <summary>
        /// Stores the collaborators and wires the import, registration, notification and filter
        /// callbacks. It then loads the fixed icons, attaches the loader handlers and copies the
        /// configured thresholds. Finally it initialises the session button state for the case
        /// where no patient is set.
        /// </summary>
        public PatientCardViewModel(
            IFenterixEventAggregator eventAggregator,
            ILoggerService loggerService,
            IWorkflowManager workflowManager,
            IPatientSelectionWorkflowStepContext patientSelectionWorkflowStepContext,
            IMediaSummaryGateway mediaSummaryGateway,
            IUserManager fenterixUserManager,
            IOrderManager orderManager,
            ILastMediaConfigModel lastMediaConfigModel,
            MediaLockPool mediaLockPool,
            IFindingManager findingManager,
            IImageRepository imageRepository,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            INotificationClient notificationClient,
            IUIDispatcherContext dispatcherContext,
            IMediaSessionPersistenceGateway mediaSessionPersistenceGateway,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
            RestoreSessionClientWorkflow restoreSessionClientWorkflow,
            IOrderProcessor orderProcessor,
            IImportFinishedRegistrar importFinishedRegistrar,
            IPatientManager patientManager
        )
        {
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
            _restoreSessionClientWorkflow = restoreSessionClientWorkflow;
            _orderProcessor = orderProcessor;

            _patientManager = patientManager;

            _imageRepository = imageRepository;


            _fenterixUserManager = fenterixUserManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _workflowManager = workflowManager;
            _patientSelectionWorkflowStepContext = patientSelectionWorkflowStepContext;
            _eventAggregator = eventAggregator;

            // Registered with RegistrationOrder.Background (the registrar's later order, the draw
            // update), so this callback runs after the handlers registered to run immediately.
            importFinishedRegistrar.RegisterForImportFinished(
                e =>
                {
                    // BeginInvoke queues the work on the UI thread without blocking the import
                    // callback. There, the current patient's cache entry is dropped and reloaded,
                    // and then the media-guid check runs, which may clear the whole cache and
                    // reload again.
                    _dispatcherContext.BeginInvoke(
                        () =>
                        {
                            OnMediaImportFinished(e);
                            UpdateLastMediaIfNeccessary(e.ImportedMedia);
                        });
                }, RegistrationOrder.Background);

            // A registration change only empties the preview cache; the visible list is not
            // reloaded until the next InitializeAccordion call.
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnPatientChanged, FenterixThreadOption.UIThread, false);
            
            _logger = loggerService.GetLogger(GetType());

            _orderManager = orderManager;
            _mediaLockPool = mediaLockPool;

            _findingManager = findingManager;

            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;

            _dispatcherContext = dispatcherContext;

            _mediaSessionPersistenceGateway = mediaSessionPersistenceGateway;
            
            // Load Gender Images: Not so nice, but this is a quick fix for PatientCardView not being composed by the shell.
            _maleImage = ImageHelper.LoadFromUri(
                new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconMale.png",
                    UriKind.Absolute));
            _femaleImage = ImageHelper.LoadFromUri(
                new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconFemale.png",
                    UriKind.Absolute));
            _dummyImage = ImageHelper.LoadFromUri(
                new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconDummy.png",
                    UriKind.Absolute));
            _defaultImage = ImageHelper.LoadFromUri(new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/DefaultImage.png", UriKind.Absolute));
            
            #region Notification Register for Update-Thumbnail

            // Each notification below is handled with Invoke, so the notifying callback waits on
            // the UI thread until the affected-patient check has run and any reload has been
            // requested.
            notificationClient.RegisterFor<PreviewImageGeneratedNotification>(
                n =>
                {
                    _dispatcherContext.Invoke(() =>
                    {
                        // Single-guid notifications are wrapped in a list because
                        // UpdateLastMediaIfNeccessary takes a sequence of media guids.
                        UpdateLastMediaIfNeccessary(new List<Guid> {n.MediaGuid});
                    });
                });
            notificationClient.RegisterFor<MediaInsourcedNotification>(
                n =>
                {
                    _dispatcherContext.Invoke(
                        () =>
                        {
                            UpdateLastMediaIfNeccessary(new List<Guid> { n.RootMedia });
                        });
                });
            notificationClient.RegisterFor<MediaDeleteNotification>(
                n =>
                {
                    _dispatcherContext.Invoke(() =>
                    {
                        UpdateLastMediaIfNeccessary(n.MediaList);
                    });
                });
            notificationClient.RegisterFor<HideMediaNotification>(
                n =>
                {
                    _dispatcherContext.Invoke(() =>
                    {
                        UpdateLastMediaIfNeccessary(n.MediaList);
                    });
                });
            notificationClient.RegisterFor<MediaMovedNotification>(
                n =>
                {
                    _dispatcherContext.Invoke(() =>
                    {
                        UpdateLastMediaIfNeccessary(n.MediaBaseGuids);
                    });
                });
            notificationClient.RegisterFor<AcquisitionFinishedNotification>(
                n =>
                {
                    _dispatcherContext.Invoke(() =>
                    {
                        UpdateLastMediaIfNeccessary(n.MediaInfos);
                    });
                });
            notificationClient.RegisterFor<ImportFinishedNotification>(
                n =>
                {
                    _dispatcherContext.Invoke(() =>
                    {
                        UpdateLastMediaIfNeccessary(n.MediaInfos);
                    });
                });

            // Session persistence changes refresh the restore button only when the notified
            // patient guid matches the patient currently shown.
            notificationClient.RegisterFor<MediaSessionsPersistenceChangedNotification>(
                n =>
                {
                    _dispatcherContext.Invoke(() =>
                    {
                        UpdateLastSessionIfNeccessary(n.PatientGuid);
                    });
                });
            #endregion

            // Handlers are attached once: DoWork builds the item list and RunWorkerCompleted
            // caches and publishes it, both working from the patient passed to Load.
            _previewImagesLoader.RunWorkerCompleted += AsyncPreviewImagesLoadingCompleted;
            _previewImagesLoader.DoWork += AsyncPreviewImagesLoading;

            // Thresholds are copied once from configuration; later configuration changes do not
            // reach this collection.
            foreach (var thresholdItem in lastMediaConfigModel.LastMediaConfigOptions.ThresholdList)
            {
                _timespanThresholds.Add(thresholdItem);
            }

            // Toggling whether deleted data is shown invalidates every cached list, because the
            // container filter in AsyncPreviewImagesLoading depends on that flag.
            MediaFilter.ShowDeletedDataChanged += delegate
            {
                UpdateLastMedia();
            };
            
            // With no patient yet, this clears _lastSession and raises the session properties so
            // the restore button starts collapsed.
            UpdateLastSessionIfNeccessary(Guid.Empty);
        }

        public void ShowMedia(IMediaSummaryContainer media)
        {
            // Wraps the single container in a payload with a null second argument. The workflow
            // runs only if it reports that it can execute; otherwise the call does nothing.
            var displayMediaPayload =
                new DisplayMediaPayload(new List<IMediaSummaryContainer>() { media }, null);
            if (_openPatientAndShowMediaWorkflow.CanExecute(displayMediaPayload))
                _openPatientAndShowMediaWorkflow.Execute(displayMediaPayload);
        }

        public void ResetRestoreSessionLock()
        {
            _restoreSessionClientWorkflow.ResetRestoreSessionLock();
        }

        public void SetTargetPatient(IPatientModel patient)
        {
            // This is reference equality on the interface. Passing the current instance again
            // keeps everything, loaded previews included, while a different instance with the same
            // guid still resets the card and reloads.
            if (patient == _patient) return;

            // Unsubscribe before swapping, so edits to the previous patient no longer reach
            // InitializeData.
            if (_patient != null)
                _patient.PropertyChanged -= (OnPatientPropertyChanged);

            // Every field is blanked first, so a null patient, or a field the new patient leaves
            // null, never shows the previous patient's data.
            Birthday = string.Empty;
            Birthplace = string.Empty;
            InternalCardId = string.Empty;
            ExternalCardId = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Gender = null;
            InsuranceNumber = string.Empty;
            AttendingDoctor = string.Empty;
            EntryDate = string.Empty;
            LatestMediaDate = string.Empty;
            PatientImage = null;
            LatestPreviewImages.Clear();

            _patient = patient;

            // This runs before the null check, so clearing the patient also clears _lastSession
            // and collapses the restore button.
            UpdateLastSessionIfNeccessary(_patient == null ? Guid.Empty : _patient.Guid);

            if (_patient == null) return;
            _patient.PropertyChanged += OnPatientPropertyChanged;

            // The data fills synchronously; the accordion either copies a cached list or starts a
            // load that fills LatestPreviewImages later.
            InitializeData();
            InitializeAccordion();
        }

        public void RestoreLastSession()
        {
            // Passes whatever session UpdateLastSessionIfNeccessary last stored; this is null if
            // no session has been found since the patient was last cleared.
            _restoreSessionClientWorkflow.RestoreLastSession(_lastSession);
        }

        public bool CanSwitchPatient()
        {
            // Switching needs the workflow manager to allow registering no patient and, when a
            // patient is shown, to allow registering that patient's guid; either refusal blocks
            // the switch.
            if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient))
            {
                return false;
            }
            if (_patient != null && !_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(_patient.Guid)))
            {
                return false;
            }
            
            return true;
        }

        public bool CanRegisterPatient()
        {
            // Only the current patient's registration is checked, so with no patient shown this
            // always returns true.
            if (_patient != null && !_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(_patient.Guid)))
            {
                return false;
            }

            return true;
        }

        #region Private PatientCardViewModel Implementation

        private void InitializeAccordion()
        {
            if (_patient == null) return;
            // A cached non-empty list is shown directly; an empty cached list counts as a miss and
            // is loaded again.
            if (_accordionCache.Contains(_patient.Guid) &&
                _accordionCache[_patient.Guid].IsNotNullOrEmpty())
            {
                // Cancelling the loader in flight makes its completion be ignored, rather than
                // replacing the cached items copied in here.
                _previewImagesLoader.Cancel();
                LatestPreviewImages.Clear();
                foreach (AccordionItemViewModel it in _accordionCache[_patient.Guid])
                {
                    LatestPreviewImages.Add(it);
                }
                ArePreviewImagesLoading = false;
                return;
            }
            // The loading flag is set and the list emptied before Load;
            // AsyncPreviewImagesLoadingCompleted clears the flag when a result for this patient
            // arrives.
            ArePreviewImagesLoading = true;
            LatestPreviewImages.Clear();
            _previewImagesLoader.Load(_patient);
        }

        private void UpdateLastMedia()
        {
            // Drops the cached lists of all patients, not only the current one, then reloads the
            // current patient if there is one.
            _accordionCache.Clear();
            InitializeAccordion();
        }

        private void UpdateLastMediaIfNeccessary(IEnumerable<Guid> mediaGuids)
        {
            // The guids are materialised once because up to two IsPatientAffected calls enumerate
            // them, each querying the gateway per guid.
            var mediaGuidsList = (from guid in mediaGuids
                                  select guid).ToList();

            // Without a shown patient, the patient from the selection step is checked instead; a
            // match then only clears the cache, because InitializeAccordion returns early when
            // _patient is null.
            var currentSelectedPatient = _patient ?? _patientSelectionWorkflowStepContext.SelectedPatient;
            if (currentSelectedPatient != null && IsPatientAffected(mediaGuidsList, currentSelectedPatient))
            {
                UpdateLastMedia();
            }

            // Separately, media belonging to the patient manager's current patient triggers that
            // manager's refresh, whichever patient this card shows.
            if (IsPatientAffected(mediaGuidsList, _patientManager.CurrentPatientModel))
            {
                _patientManager.RefreshHack_OnlyCallThisIfYouKnowWhatYouAreDoing();
            }
        }

        private bool IsPatientAffected(IEnumerable<Guid> mediaGuids, IPatientModel selectedPatient)
        {
            // Returns at the first media guid whose summary set holds a summary for this patient;
            // e.g. for guids {a, b} where only b belongs to the patient, a is queried, then b, and
            // true is returned.
            if (selectedPatient == null) return false;

            foreach (var mediaGuid in mediaGuids)
            {
                IMediaSummarySet summarySet = new EmptyMediaSummarySet();

                try
                {
                    summarySet = _mediaSummaryGateway.GetSummarySet(mediaGuid);
                }
                catch (FenterixInvalidOperationException e)
                {
                    // A guid whose summary set cannot be loaded is logged and skipped, so an empty
                    // list, or one where every lookup fails, yields false.
                    _logger.ErrorFormat("Could not load mediasummary set with guid {0}. Error: {1} - Stacktrace: {2}", mediaGuid, e.Message,
                        e.StackTrace);
                    continue;
                }

                if (summarySet.Summaries.Any(x => x.PatientGuid == selectedPatient.Guid))
                {
                    return true;
                }
            }
            
            return false;
        }

        private void InitializeData()
        {
            // The min and max dates are formatted with the same current-culture short pattern as
            // the patient dates, so placeholder extremes are detected by comparing strings.
            string minimumDateString = DateTime.MinValue.ToShortDateString();
            string maximumDateString = DateTime.MaxValue.ToShortDateString();

            if (_patient == null) return;
            
            // Determins the Birthday String and check if the parsed string corresponds to Minimum- or Maximum- Value
            if (!_patient.BirthDate.HasValue)
                Birthday = string.Empty;
            else
            {
                var birthDateString = _patient.BirthDate.Value.ToShortDateString();
                Birthday = birthDateString.Equals(minimumDateString) || birthDateString.Equals(maximumDateString) ? string.Empty : _patient.BirthDate.Value.ToShortDateString();
            }
            
            Birthplace = _patient.Birthplace;
            InternalCardId = _patient.InternalCardId;
            ExternalCardId = _patient.ExternalPatientId;
            FirstName = _patient.FirstName;
            LastName = _patient.LastName;
            Gender = _patient.Sex;
            InsuranceNumber = _patient.InsuranceNumber;
            // Null when the patient has no attending doctor or when the user manager returns no
            // model for that guid.
            AttendingDoctor = _patient.AttendingDoctorModel == null ? null : _fenterixUserManager.GetUserModel(_patient.AttendingDoctorModel.Guid)?.FullName;

            // check if the parsed EntryDate string corresponds to Minimum- or Maximum- Value
            var entryDateString = _patient.EntryDate.ToShortDateString();
            EntryDate = entryDateString.Equals(maximumDateString) || entryDateString.Equals(minimumDateString) ? string.Empty : entryDateString;

            // Only the day is formatted here; the LatestMediaDate getter further blanks text that
            // fails to parse or that falls on the maximum date.
            LatestMediaDate = !_patient.LatestMediaDate.HasValue ? string.Empty : _patient.LatestMediaDate.Value.ToShortDateString();
            // A stored picture is converted from the patient's stream; otherwise the sex-based
            // icon from DummyImage is shown.
            if (_patient.HasPatientImage)
            {
                PatientImage = StreamExtensions.ToBitmapImage(_patient.PatientImage);
            }
            else
            {
                PatientImage = DummyImage;
            }
        }

        private void OnPatientPropertyChanged(object sender, PropertyChangedEventArgs e)
        {     
            // Patient property changes refresh the card only while Model reports an edit state, so
            // Model must be assigned before such changes can arrive.
            if (!Model.IsInEditState) return;
            InitializeData();
        }
        
        private void OnPatientChanged(FenterixValueChangedEventArgs<IPatientModel> obj)
        {
            // Clearing alone leaves the current list on screen; the next InitializeAccordion call
            // loads it again.
            _accordionCache.Clear();
        }

        /// <summary>
        /// Update the LastSession Button based on patientGuid
        /// </summary>
        /// <param name="patientGuid">Only updated if it matches the current patient</param>
        private void UpdateLastSessionIfNeccessary(Guid patientGuid)
        {
            // Collapsed is assumed until a session is found, so a failed or empty lookup leaves
            // the button hidden.
            RestoreLastSessionVisibility = Visibility.Collapsed;
            if (_patient != null)
            {
                // A guid for a different patient leaves _lastSession untouched and returns before
                // the property notifications at the end.
                if (patientGuid != _patient.Guid)
                {
                    return;
                }
                try
                {
                    // Sessions are ordered by RecentListDate and the last one is taken, i.e. the
                    // latest; e.g. dates on the 1st, 5th and 3rd pick the 5th.
                    var lastSession =
                        _mediaSessionPersistenceGateway.GetSessionsForPatient(_patient.Guid, false).OrderBy(it => it.RecentListDate)
                            .LastOrDefault();

                    // When no session is found, the previously stored _lastSession is kept while
                    // the button stays collapsed.
                    if (lastSession != null)
                    {
                        _lastSession = lastSession;
                        RestoreLastSessionVisibility = Visibility.Visible;
                    }
                }
                catch (Exception e)
                {
                    // Any lookup failure is logged with the patient's name and guid, and the
                    // button stays collapsed.
                    _logger.Error($"Could not update last session in patient card view model. Patient: {_patient.FirstName} {_patient.LastName} {_patient.Guid}", e);
                }
            }
            else
            {
                _lastSession = null;
            }

            // All of these read _lastSession or the visibility, so they are raised together after
            // every decision.
            RaisePropertyChanged(() => RestoreLastSessionVisibility);
            RaisePropertyChanged(() => InvertedRestoreLastSessionVisibility);
            RaisePropertyChanged(() => RestoreLastSessionPreviewImage);
            RaisePropertyChanged(() => LastSessionDate);
            RaisePropertyChanged(() => LastSessionName);
            RaisePropertyChanged(() => LastSessionTooltip);
        }


        private void AsyncPreviewImagesLoadingCompleted(object sender, LoaderWorkCompletedEventArgs<List<AccordionItemViewModel>, IPatientModel> e)
        {
            // Results from cancelled runs, and completions that arrive after the card was cleared,
            // are dropped.
            if (_patient == null || e.Cancelled) return;
            // The result is cached under the patient it was loaded for, even if the card has since
            // moved on, so returning to that patient reuses it.
            _accordionCache[e.Argument.Guid] = e.Result;
            // Only a result for the patient still shown replaces the visible list and clears the
            // loading flag.
            if (e.Argument.Guid == _patient.Guid)
            {
                LatestPreviewImages.Clear();
                foreach (var it in e.Result)
                {
                    LatestPreviewImages.Add(it);
                }
                ArePreviewImagesLoading = false;
            }
        }

        private void OnMediaImportFinished(ImportInfo importInfo)
        {
            if (_patient == null) return;
            // Only the current patient's entry is dropped and reloaded; the import callback then
            // also runs the media-guid check.
            _accordionCache.Remove(_patient.Guid);
            InitializeAccordion();
        }

        private void AsyncPreviewImagesLoading(object sender, LoaderDoWorkEventArgs<List<AccordionItemViewModel>, IPatientModel> e)
        {
            try
            {
                // Works from the patient passed to Load, not from _patient, which may change while
                // the load runs.
                var summarySet = _mediaSummaryGateway.GetSummarySet(e.Argument);
                // Keeps only containers visible under the current deleted-data filter, groups them
                // by descriptor classification and takes the newest of each by CreationTimeStamp.
                // The survivors are then ordered newest first; e.g. two items of one
                // classification from Monday and Friday plus one of another from Wednesday yield
                // Friday's item, then Wednesday's.
                var containers = _mediaSummaryContainerBuilder
                    .BuildContainer(summarySet, true)
                    .Where(container => container.IsVisibleByDeletionState(MediaFilter.ShowDeletedData))
                    .GroupBy(summary => summary.Info.MediaDescriptor.Classification)
                    .Select(group => group.OrderByDescending(container => container.Info.CreationTimeStamp).First())
                    .OrderByDescending(container => container.Info.CreationTimeStamp)
                    .ToList();

                // Each container becomes an item sharing this view model's services. Descriptors
                // whose LogicalName contains "Projection" are dropped unless the name ends with
                // "TDI", so "XProjection" is removed while "ProjectionTDI" stays.
                e.Result =
                    (from container in containers
                     select new AccordionItemViewModel(e.Argument, _imageRepository, _orderManager, _mediaLockPool, _findingManager, _eventAggregator, _mediaDescriptorNameResolver, container, _orderProcessor))
                     .Where(it=>!it.Media.Info.MediaDescriptor.LogicalName.Contains("Projection") || it.Media.Info.MediaDescriptor.LogicalName.EndsWith("TDI"))
                    .ToList();
            }
            catch (Exception ex)
            {
                // Any failure yields an empty list, so the completion handler still runs and
                // clears the loading flag; only the message is logged, not the stack trace.
                _logger.ErrorFormat("Error while loading previews: {0}", ex.Message);
                e.Result = new List<AccordionItemViewModel>();
            }
        }
        #endregion
       

        #region ISupportShutdown

        /// <summary>
        /// Nothing is stopped at the start of shutdown; the pending preview load is cancelled in
        /// EndStopNotificationAndEvents.
        /// </summary>
        public void BeginStopNotificationAndEvents()
        {
        }

        public void EndStopNotificationAndEvents()
        {
            // A completion reported as cancelled is ignored by AsyncPreviewImagesLoadingCompleted,
            // so no list is published after shutdown begins.
            _previewImagesLoader.Cancel();
        }

        #endregion ISupportShutdown

        #region fields

        /// <summary>
        /// Preview lists keyed by patient guid. Entries are written on load completion, removed on
        /// import, and cleared on registration changes, affected media notifications and filter
        /// toggles.
        /// </summary>
        private readonly Cache<Guid, List<AccordionItemViewModel>> _accordionCache = new Cache<Guid, List<AccordionItemViewModel>>(6);
        private readonly ILogger _logger;
        private readonly IUserManager _fenterixUserManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSessionPersistenceGateway _mediaSessionPersistenceGateway;
        private readonly IWorkflowManager _workflowManager;
        private readonly ImageSource _maleImage;
        private readonly ImageSource _femaleImage;
        private readonly ImageSource _dummyImage;
        private readonly ImageSource _defaultImage;
        private bool _arePreviewImagesLoading;
        private bool _isImageLoading;
        private string _birthday;
        private string _birthplace;
        private string _firstName;
        private string _lastName;
        private string _internalCardId;
        private string _externalCardId;
        private Sex? _sex;
        private Sex _dummyImageGender;
        private string _attendingDoctor;
        private string _insuranceNumber;
        private string _latestMediaDate;
        private string _entryDate;
        private readonly IPatientSelectionWorkflowStepContext _patientSelectionWorkflowStepContext;
        private readonly ObservableCollection<AccordionItemViewModel> _latestPreviewImages = new ObservableCollection<AccordionItemViewModel>();
        private readonly ObservableCollection<Threshold> _timespanThresholds = new ObservableCollection<Threshold>();
        private readonly IFenterixEventAggregator _eventAggregator;
        private ImageSource _lastImage;
        private ImageSource _patientImage;
        /// <summary>
        /// The patient currently shown, or null between patients; its PropertyChanged is subscribed
        /// only while it is held here.
        /// </summary>
        private IPatientModel _patient;
        private ImageSource _genderImage;
        /// <summary>
        /// A single loader is reused for every patient; each Load passes the patient, which both
        /// handlers read back as e.Argument.
        /// </summary>
        private readonly DataLoader<List<AccordionItemViewModel>, IPatientModel> _previewImagesLoader =
            new DataLoader<List<AccordionItemViewModel>, IPatientModel>();
        private readonly IFindingManager _findingManager;
        private readonly IPatientManager _patientManager;
        private readonly IImageRepository _imageRepository;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly MediaLockPool _mediaLockPool;
        private readonly IOrderManager _orderManager;
        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
        private readonly RestoreSessionClientWorkflow _restoreSessionClientWorkflow;
        private readonly IOrderProcessor _orderProcessor;
        /// <summary>
        /// The latest session found for the shown patient; it is cleared only when the patient is
        /// set to null.
        /// </summary>
        private MediaSessionSummary _lastSession;
        #endregion
    }
}
