/*
 * Wraps one media import item as a WPF view model that shows its preview images, patient
 * assignment, duplicate status and import decision. The constructor collects the item's
 * displayable media from the MediaInfo tree and prepares the UI commands. Commands and property
 * setters change state, and most of them then call UpdateImportItemIssueState. That method
 * recomputes the issue flags, derives DoImport from them and rebuilds the issue summary text. The
 * first call to it also fixes the initial issues, which the summary compares against later.
 * Duplicate handling and patient reassignment are delegated to the owning ImportViewModel, and the
 * per-item state is then recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.Import.Contracts;
using Evvovik.ImportModule.StateMachine;

namespace Evvovik.ImportModule.MediaImport
{
    using Evvovik.ImportModule.Resources.Properties;

    /// <summary>
    /// Edits to the patient, the duplicate type and the creation date are written through to the
    /// wrapped MediaImportItemOriginal; the flags for the import decision and the issues are kept
    /// here.
    /// </summary>
    public class MediaImportItemViewModel : NotifyPropertyChangedBase, IMediaImportItem, IDisposable
    {
        private ImportItemIssues _currentImportItemIssues;
        private int _displayImageIndex;
        private ImageSource _displayImageSource;
        private bool _doImport;
        private ImportViewModel _importViewModel;
        private readonly IImageRepository _imageRepository;
        /// <summary>
        /// Snapshot of the issue flags from the first UpdateImportItemIssueState call;
        /// _issuesInitialized guards it so later calls leave it alone.
        /// </summary>
        private ImportItemIssues _initialImportItemIssues;
        private bool _issuesInitialized;
        private ImageSource _mediaType;
        /// <summary>
        /// Starts as true so that an item with no blocking issues is marked for import; set to
        /// false, it keeps DoImport false on every recompute.
        /// </summary>
        private bool _manualImportStateOverride = true;
        private bool _thirdPartyVolumeAdjustded;
        private bool _isReassignedMedium;
        /// <summary>
        /// When set, MediaDuplicationType reports None and the IsDuplicate flag is suppressed,
        /// while the original item's duplicate type stays unchanged.
        /// </summary>
        private bool _mediaDuplicationTypeOverride;
        private readonly Evvovik.Sidexis.Business.Common.Contracts.Capabilities.IGrayScaleAdjusterCapability _grayScaleAdjusterCapability;
        private string _issueSummary;
        /// <summary>
        /// Flattened list of the displayable media: the top-level info plus all descendants that
        /// are valid, are not containers and have a preview image. Paging indexes into this list.
        /// </summary>
        private readonly IList<MediaInfo> _allInfos;
        private MediaInfo _currentMediaInfo;
        private readonly IMediaFactory _mediaFactory;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IUserInputController _userInputController;
        private readonly IUIDispatcherContext _dispatcherContext;

        public MediaImportItemViewModel (
            IMediaImportItem item,
            ImportViewModel importViewModel,
            IImageRepository imageRepository,
            Evvovik.Sidexis.Business.Common.Contracts.Capabilities.IGrayScaleAdjusterCapability grayScaleAdjusterCapability,
            IMediaFactory mediaFactory,
            Func<IProgressSequence> progressSequenceFactory,
            IUserInputController userInputController,
            IUIDispatcherContext dispatcherContext
            )
        {
            _userInputController = userInputController;
            _dispatcherContext = dispatcherContext;
            MediaImportItemOriginal = item;
            _importViewModel = importViewModel;
            _imageRepository = imageRepository;
            _grayScaleAdjusterCapability = grayScaleAdjusterCapability;
            _mediaFactory = mediaFactory;
            _progressSequenceFactory = progressSequenceFactory;
            // The date can be edited only when the source gave no creation date.
            IsDateEditable = !MediaImportItemOriginal.MediaInfo.CreationDate.HasValue;

            // Example: a container A holding images B and C gives [B, C], because A is skipped as
            // a container; a single valid image with a preview gives a one-element list.
            _allInfos = GetSelfAndAllChildren(MediaImportItemOriginal.MediaInfo).Where(it => it.IsValidMedia && !it.IsContainer && it.MediaPreviewImage != null).ToList();
            if (!CanImport)
            {
                ErrorImage = GetImageSource("/Fenterix;component/VelnoLin.Resources/Icons/IconCancel.png");
                PreviewImageVisibility = System.Windows.Visibility.Collapsed;
                ErrorImageVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(MediaInfo.DescriptorLogicalName) || MediaInfo.MediaDescriptorImportInfo != null)
                {
                    PreviewImageVisibility = System.Windows.Visibility.Visible;
                }
                ErrorImageVisibility = System.Windows.Visibility.Collapsed;
            }

            ShowPreviousImage = new FenterixUICommand(DoShowPreviousImage, CanShowPreviousImage);
            ShowNextImage = new FenterixUICommand(DoShowNextImage, CanShowNextImage);
            ImportItem = new FenterixUICommand(DoImportItem, CanImportItem);
            ExcludeItem = new FenterixUICommand(DoExcludeItem, CanExcludeItem);
            ReassignItemCommand = new FenterixUICommand(ReassignItem, () => true);
            AcknowledgeDuplicateStateCommand = new FenterixUICommand(AcknowledgeDuplicateState, CanAcknowledgeDuplicateState);
            AdjustHistogrammCommand = new FenterixUICommand(AdjustHistogramm, () => IsThirdPartyVolume);
            // Shows the first entry of _allInfos, if there is one, and sets _currentMediaInfo,
            // which MediaDate relies on.
            UpdateDisplayImage();
        }

        public IFenterixUICommand AcknowledgeDuplicateStateCommand { get; private set; }
        public IFenterixUICommand AdjustHistogrammCommand { get; private set; }
        public bool ApplyDuplicateOverrideForAllImages { get; set; }
        public bool ApplyNewPatientAssignmentForAllImages { get; set; }

        public IPatientModel AssignedPatient
        {
            get => MediaImportItemOriginal.AssignedPatient;
            // Marks the item as reassigned, so IsNotLoggedInPatient returns false from then on.
            // The dependent properties are raised, and the issues and DoImport are then
            // recomputed.
            set
            {
                MediaImportItemOriginal.AssignedPatient = value;
                _isReassignedMedium = true;
                RaisePropertyChanged(() => This);
                RaisePropertyChanged(() => AssignedPatient);
                RaisePropertyChanged(() => PatientIsNew);
                RaisePropertyChanged(() => DisplayError);
                RaisePropertyChanged(() => IsNotLoggedInPatient);
                UpdateImportItemIssueState();
            }
        }

        public bool CanImport => MediaImportItemOriginal.MediaInfo.IsValidMedia;

        public IReadOnlyCollection<Guid> ContainedGuids => MediaImportItemOriginal.MediaInfo.ContainedGuids;

        public ImportItemIssues CurrentImportItemIssues
        {
            get => _currentImportItemIssues;
            set => CompareSetRaiseProperty(ref _currentImportItemIssues, value, () => CurrentImportItemIssues);
        }

        /// <summary>
        /// An invalid medium gives the cannot-import text first; otherwise a duplicate message is
        /// given only when a patient is assigned and the effective duplicate type (after any
        /// override) is not None.
        /// </summary>
        public string DisplayError
        {
            get
            {
                if (!CanImport)
                {
                    return Resources.MediaCannotBeImported;
                }

                if (AssignedPatient != null && MediaDuplicationType != MediaDuplicationType.None)
                {
                    return string.Format(Resources.IsDuplicatedImportImageForPatient, AssignedPatient.FirstName, AssignedPatient.LastName);
                }

                return null;
            }
        }

        public ImageSource DisplayImage
        {
            get => _displayImageSource;
            private set => CompareSetRaiseProperty(ref _displayImageSource, value, () => DisplayImage);
        }

        /// <summary>
        /// The getter is one-based for display and the setter stores a zero-based value. Example:
        /// with the stored index 1 the getter reports 2, and the paging methods write zero-based
        /// values.
        /// </summary>
        public int DisplayImageIndex
        {
            get => _displayImageIndex + 1;
            set => CompareSetRaiseProperty(ref _displayImageIndex, value, () => DisplayImageIndex);
        }

        /// <summary>
        /// Any attempt to enable import on an invalid medium is turned into false. This is raised
        /// so that bindings on the whole item refresh.
        /// </summary>
        public bool DoImport
        {
            get => _doImport;
            set
            {
                if (!CanImport)
                {
                    value = false;
                }

                CompareSetRaiseProperty(ref _doImport, value, () => DoImport);
                RaisePropertyChanged(() => This);
            }
        }

        public ImageSource ErrorImage { get; private set; }
        public System.Windows.Visibility ErrorImageVisibility { get; private set; }
        public IFenterixUICommand ExcludeItem { get; private set; }
        /// <summary>
        /// Only flag bits below 0x400 count as blocking issues; flags with values of 0x400 or
        /// higher are ignored here and in the DoImport decision.
        /// </summary>
        public bool HasCurrentIssues => (_currentImportItemIssues & (ImportItemIssues) IMPORT_ISSUE_WARNING_THRESHOLD) != 0;
        public bool HasInitialIssues => (_initialImportItemIssues & (ImportItemIssues) IMPORT_ISSUE_WARNING_THRESHOLD) != 0;
        public int MediaCount => _allInfos.Count;
        public bool HasMultipleImages => MediaCount > 1;
        public string ImportHash => MediaImportItemOriginal.MediaInfo.ImportHash;

        public IFenterixUICommand ImportItem { get; private set; }
        public ImportItemIssues InitialImportItemIssues => _initialImportItemIssues;

        public bool IsDateEditable { get; private set; }
        /// <summary>
        /// True only when the item was not reassigned, a patient is logged in, and that patient's
        /// last name, first name or birth date differs from OriginalPatient. An original patient
        /// that is missing or invalid is compared as the default PatientImportInfo value.
        /// </summary>
        public bool IsNotLoggedInPatient
        {
            get
            {
                if (_isReassignedMedium)
                {
                    return false;
                }

                var loggedInPatientInfo = _importViewModel.GetCurrentPatientModel()?.GetPatientInfo();
                var originalPatient = OriginalPatient.GetValueOrDefault();

                if (loggedInPatientInfo == null)
                {
                    return false;
                }

                if (loggedInPatientInfo.LastName != originalPatient.LastName || loggedInPatientInfo.FirstName != originalPatient.FirstName
                    || loggedInPatientInfo.BirthDate != originalPatient.BirthDate)
                {
                    return true;
                }

                return false;
            }
        }

        public string Location => MediaImportItemOriginal.MediaInfo.Filepath;

        public DateTime MediaDate
        {
            // Reads the currently displayed child media rather than the top-level item, and falls
            // back to the current time when no media is displayed; the setter does nothing in that
            // case.
            get => _currentMediaInfo?.CreationDate ?? DateTime.Now;
            set
            {
                if (_currentMediaInfo == null)
                {
                    return;
                }

                _currentMediaInfo.CreationDate = value;
                RaisePropertyChanged(() => MediaDate);
            }
        }

        public MediaDuplicationType MediaDuplicationType
        {
            // The getter hides duplication while the override is set, but the setter always writes
            // to the original item and raises the change notifications.
            get => _mediaDuplicationTypeOverride ? MediaDuplicationType.None : MediaImportItemOriginal.MediaDuplicationType;
            set
            {
                MediaImportItemOriginal.MediaDuplicationType = value;
                RaisePropertyChanged(() => MediaDuplicationType);
                RaisePropertyChanged(() => This);
                RaisePropertyChanged(() => DisplayError);
            }
        }

        public Guid? MediaGuid => MediaImportItemOriginal?.MediaInfo?.TopLevelGuid;

        public IMediaImportItem MediaImportItemOriginal { get; }

        public bool IsSelfContained => MediaImportItemOriginal.IsSelfContained;
        public MediaInfo MediaInfo => MediaImportItemOriginal?.MediaInfo;

        public ImageSource MediaType
        {
            get => _mediaType;
            private set => CompareSetRaiseProperty(ref _mediaType, value, () => MediaType);
        }

        public DateTime MinimumDate => new DateTime(1880, 1, 1);
        public PatientImportInfo? RealOriginalPatient => MediaImportItemOriginal.MediaInfo.PatientInfo;

        /// <summary>
        /// Unlike RealOriginalPatient, this yields null when the source patient data fails
        /// IsValidForImport.
        /// </summary>
        public PatientImportInfo? OriginalPatient => MediaImportItemOriginal.MediaInfo.PatientInfo?.IsValidForImport() == true
            ? MediaImportItemOriginal.MediaInfo.PatientInfo
            : null;

        /// <summary>
        /// True when nobody is assigned yet but the source carries a valid patient.
        /// </summary>
        public bool PatientIsNew => AssignedPatient == null && OriginalPatient != null;

        public string PatientSortName => AssignedPatient != null
            ? $"{AssignedPatient.FirstName} {AssignedPatient.LastName}"
            : string.Empty;

        public System.Windows.Visibility PreviewImageVisibility { get; private set; }
        public IFenterixUICommand ReassignItemCommand { get; private set; }
        public IFenterixUICommand ShowNextImage { get; private set; }
        public IFenterixUICommand ShowPreviousImage { get; private set; }

        public bool ManualImportStateOverride
        {
            get => _manualImportStateOverride;
            set
            {
                _manualImportStateOverride = value;
                UpdateImportItemIssueState();
            }
        }

        public bool IsThirdPartyVolume => MediaImportItemOriginal.MediaInfo.LoadThirdPartyVolume != null;
        private string DescriptorLogicalName => MediaImportItemOriginal?.MediaInfo?.DescriptorLogicalName?.ToUpper();

        public MediaImportItemViewModel This => this;

        /// <summary>
        /// The setter ignores the value it is given and rebuilds the summary from the current
        /// state, which also raises IssueSummary.
        /// </summary>
        public string IssueSummary
        {
            get => _issueSummary;
            set => BuildIssueSummary();
        }

        /// <summary>
        /// Builds a multi-line text: a headline for the import decision, an optional duplicate
        /// hint, then the initial issues. When issues remain, the current issues follow under their
        /// own header.
        /// </summary>
        private void BuildIssueSummary()
        {
            var sb = new System.Text.StringBuilder();
            // The headline shows import if DoImport is set, otherwise cannot-import if blocking
            // issues remain, and otherwise that the user chose not to import.
            sb.AppendLine(DoImport ? Resources.ImportHint : HasCurrentIssues ? Resources.CantImportHint : Resources.DontImportHint);
            sb.AppendLine();

            if (InitialImportItemIssues.HasFlag(ImportItemIssues.ShowDuplicateHint))
            {
                sb.AppendLine(Resources.DuplicateHint);
                sb.AppendLine();
            }

            if (HasInitialIssues)
            {
                // When the initial issues are all resolved, they are listed under the issues-fixed
                // header instead.
                sb.AppendLine(HasCurrentIssues ? Resources.InitialIssuesHeader : Resources.IssuesFixed);

                if (InitialImportItemIssues.HasFlag(ImportItemIssues.InvalidFileFormat))
                {
                    sb.AppendLine(Resources.InvalidFileFormat);
                }

                if (InitialImportItemIssues.HasFlag(ImportItemIssues.VolumeIn32BitContext))
                {
                    sb.AppendLine(Resources.VolumeIn32BitContext);
                }

                if (InitialImportItemIssues.HasFlag(ImportItemIssues.HasDifferentOriginalPatient))
                {
                    sb.AppendLine(Resources.HasDifferentOriginalPatient);
                }

                if (InitialImportItemIssues.HasFlag(ImportItemIssues.IsDuplicate))
                {
                    sb.AppendLine(Resources.IsDuplicate);
                }

                if (InitialImportItemIssues.HasFlag(ImportItemIssues.IsThirdPartyVolume))
                {
                    sb.AppendLine(Resources.IsThirdPartyVolume);
                }

                if (HasCurrentIssues)
                {
                    sb.AppendLine();
                    sb.AppendLine(Resources.CurrentIssuesHeader);

                    if (CurrentImportItemIssues.HasFlag(ImportItemIssues.InvalidFileFormat))
                    {
                        sb.AppendLine(Resources.InvalidFileFormat);
                    }

                    if (CurrentImportItemIssues.HasFlag(ImportItemIssues.VolumeIn32BitContext))
                    {
                        sb.AppendLine(Resources.VolumeIn32BitContext);
                    }

                    if (CurrentImportItemIssues.HasFlag(ImportItemIssues.HasDifferentOriginalPatient))
                    {
                        sb.AppendLine(Resources.HasDifferentOriginalPatient);
                    }

                    if (CurrentImportItemIssues.HasFlag(ImportItemIssues.IsDuplicate))
                    {
                        sb.AppendLine(Resources.IsDuplicate);
                    }

                    if (CurrentImportItemIssues.HasFlag(ImportItemIssues.IsThirdPartyVolume))
                    {
                        sb.AppendLine(Resources.IsThirdPartyVolume);
                    }
                }
            }

            CompareSetRaiseProperty(ref _issueSummary, sb.ToString(), () => IssueSummary);
        }

        /// <summary>
        /// Pre-order depth-first walk. Example: A with children B (which holds C) and D yields A,
        /// B, C, D.
        /// </summary>
        public static IEnumerable<MediaInfo> GetSelfAndAllChildren(MediaInfo start)
        {
            return start.AsArray().Concat(start.Children.SelectMany(GetSelfAndAllChildren));
        }

        /// <summary>
        /// Recomputes every flag from the current state and stores it. The result drives DoImport
        /// and the summary, and the flags are also returned to the caller.
        /// </summary>
        public ImportItemIssues UpdateImportItemIssueState()
        {
            var importItemIssues = ImportItemIssues.NoIssue;
            // The literal 0 converts implicitly to the enum, so each line below adds either one
            // flag or nothing.
            importItemIssues |= MediaImportItemOriginal.MediaInfo.IsValidMedia ? 0 : ImportItemIssues.InvalidFileFormat;
            importItemIssues |= IsNotLoggedInPatient ? ImportItemIssues.HasDifferentOriginalPatient : 0;
            // A duplicate blocks import only while neither the per-item override nor the owner's
            // ImportDuplicates setting allows it.
            importItemIssues |= _mediaDuplicationTypeOverride || MediaDuplicationType == MediaDuplicationType.None || _importViewModel.ImportDuplicates
                ? 0
                : ImportItemIssues.IsDuplicate;
            // A third-party volume blocks import until a grayscale adjustment has succeeded.
            importItemIssues |= IsThirdPartyVolume && !_thirdPartyVolumeAdjustded ? ImportItemIssues.IsThirdPartyVolume : 0;
            // When duplicates are imported anyway, this hint is raised instead of IsDuplicate, and
            // only the summary shows it.
            importItemIssues |= MediaDuplicationType != MediaDuplicationType.None && _importViewModel.ImportDuplicates
                ? ImportItemIssues.ShowDuplicateHint
                : 0;

            // Only the first call records the initial issues, so the summary can later report
            // which issues the user resolved.
            if (!_issuesInitialized)
            {
                _initialImportItemIssues = importItemIssues;
                _issuesInitialized = true;
                RaisePropertyChanged(() => InitialImportItemIssues);
            }

            CurrentImportItemIssues = importItemIssues;

            var idRelevant = (int) importItemIssues & IMPORT_ISSUE_WARNING_THRESHOLD;

            // Example: with the override on, an IsDuplicate flag alone makes idRelevant non-zero
            // and DoImport false; with the override off, DoImport is false regardless.
            DoImport = _manualImportStateOverride && idRelevant == 0;
            BuildIssueSummary();
            RaisePropertyChanged(() => This);
            return importItemIssues;
        }

        /// <summary>
        /// Loads a resource image through a WPF pack URI. Freezing makes the bitmap read-only so it
        /// can be shared across threads.
        /// </summary>
        private static ImageSource GetImageSource(string errorImageUri)
        {
            var errorImage = new BitmapImage();
            errorImage.BeginInit();
            errorImage.UriSource = new Uri($"pack://application:,,,{errorImageUri}");
            errorImage.EndInit();
            errorImage.Freeze();
            return errorImage;
        }

        private static ImageSource GetImageSource(System.IO.Stream fileStream)
        {
            // Rewinds the stream, since an earlier read may have left its position at the end;
            // each image change decodes it again.
            fileStream.Position = 0;
            var bitmap = fileStream.ToBitmapImage();
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// The owner applies the acknowledgement for this item's original patient, or for all
        /// images when the flag is set; the issues are recomputed afterwards.
        /// </summary>
        private void AcknowledgeDuplicateState()
        {
            _importViewModel.AcknowledgeDuplicateState(OriginalPatient, ApplyDuplicateOverrideForAllImages);
            UpdateImportItemIssueState();
        }

        /// <summary>
        /// Blocks user input with a progress indicator and loads the volume on a thread-pool task.
        /// The grayscale adjuster is then run on the UI thread. Each outcome callback records
        /// whether the adjustment succeeded and recomputes the issues, so IsThirdPartyVolume is
        /// cleared only on success.
        /// </summary>
        private void AdjustHistogramm()
        {
            if (!IsThirdPartyVolume)
            {
                throw new InvalidOperationException("Cannot adjust historgram of this item");
            }

            // The lock is released by the ContinueWith when the task ends, whether it ran to
            // completion or faulted. When the work is dispatched, that happens once the adjuster
            // has been queued, not when it has finished.
            var lockHandle = _userInputController.LockWithProgress();
            // ReSharper disable once AccessToDisposedClosure
            Task.Run(() =>
                {
                    try
                    {
                        // Loading the volume can take a while and reports progress through the
                        // sequence factory, which is why it runs off the UI thread.
                        var volume = MediaImportItemOriginal.MediaInfo.LoadThirdPartyVolume(_mediaFactory, _progressSequenceFactory);

                        System.Action onUpdateAction = () =>
                        {
                            _grayScaleAdjusterCapability.Execute(volume, new VelnoLin.Tools.Callbacks.ProcessingToken<IVolumeModel>
                            {
                                OnSuccess = c =>
                                {
                                    _thirdPartyVolumeAdjustded = true;
                                    UpdateImportItemIssueState();
                                },
                                OnCancellation = () =>
                                {
                                    _thirdPartyVolumeAdjustded = false;
                                    UpdateImportItemIssueState();
                                },
                                OnError = c =>
                                {
                                    _thirdPartyVolumeAdjustded = false;
                                    UpdateImportItemIssueState();
                                }
                            });
                        };
                        // The capability is always executed on the UI thread: marshalled through
                        // BeginInvoke from the worker, or called directly when already on that
                        // thread.
                        if (_dispatcherContext.IsDispatchRequired)
                        {
                            _dispatcherContext.BeginInvoke(onUpdateAction);
                        }
                        else
                        {
                            onUpdateAction();
                        }
                    }
                    catch
                    {
                        // Releases the input lock as soon as loading or dispatching throws, then
                        // rethrows so the task is marked as faulted.
                        lockHandle.Dispose();
                        throw;
                    }
                })
                .ContinueWith(t => { lockHandle.Dispose(); });
        }

        private bool CanAcknowledgeDuplicateState()
        {
            return true;
        }

        private bool CanExcludeItem()
        {
            return true;
        }

        private bool CanImportItem()
        {
            return CanImport;
        }

        /// <summary>
        /// Example: with three media, Next is enabled at stored indices 0 and 1, and Previous at 1
        /// and 2.
        /// </summary>
        private bool CanShowNextImage()
        {
            return _displayImageIndex < MediaCount - 1 && HasMultipleImages;
        }

        private bool CanShowPreviousImage()
        {
            return _displayImageIndex > 0 && HasMultipleImages;
        }

        private void DoExcludeItem()
        {
            DoImport = false;
        }

        private void DoImportItem()
        {
            DoImport = true;
        }

        private void DoShowNextImage()
        {
            // The value is clamped to the last index; the zero-based result is written through the
            // setter.
            DisplayImageIndex = Math.Min(MediaCount - 1, _displayImageIndex + 1);
            UpdateDisplayImage();
        }

        private void DoShowPreviousImage()
        {
            DisplayImageIndex = Math.Max(0, _displayImageIndex - 1);
            UpdateDisplayImage();
        }

        /// <summary>
        /// Prefers the large descriptor icon from the repository and falls back to the icon bytes
        /// carried in the descriptor import info; yields null if neither exists.
        /// </summary>
        private ImageSource TryGetDescriptorIcon(MediaInfo mediaInfo)
        {
            return TryGetDescriptorImageFromRepository(mediaInfo) ?? TryGetDescriptorIconFromGenx(mediaInfo);
        }

        private BitmapImage TryGetDescriptorImageFromRepository(MediaInfo mediaInfo)
        {
            var descriptorLogicalName = mediaInfo.DescriptorLogicalName;
            return _imageRepository.TryGetBigDescriptorIcon(descriptorLogicalName);
        }

        private BitmapImage TryGetDescriptorIconFromGenx(MediaInfo mediaInfo)
        {
            var descriptorImportInfo = mediaInfo.MediaDescriptorImportInfo;
            if (descriptorImportInfo == null)
            {
                return null;
            }

            return new System.IO.MemoryStream(descriptorImportInfo.Value.Icon).ToBitmapImage();
        }

        /// <summary>
        /// The owner reassigns the media of this item's original patient, or of all matching images
        /// when the flag is set; this item's issues are recomputed afterwards.
        /// </summary>
        private void ReassignItem()
        {
            _importViewModel.ReassignMediaForOriginalPatient(OriginalPatient, ApplyNewPatientAssignmentForAllImages);
            UpdateImportItemIssueState();
        }

        private void UpdateDisplayImage()
        {
            // With no displayable media, the display image, media type and current media stay
            // unset, so MediaDate falls back to the current time.
            if (_allInfos.Any() != true)
            {
                return;
            }

            _currentMediaInfo = _allInfos[_displayImageIndex];
            ImageSource displayImage = null;
            var fileStream = _currentMediaInfo.MediaPreviewImage.MediaPreviewImage;
            if (fileStream != null)
            {
                displayImage = GetImageSource(fileStream);
            }

            // A medium without a preview stream shows the default image.
            displayImage = displayImage ?? GetImageSource("/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/DefaultImage.png");
            MediaType = TryGetDescriptorIcon(_currentMediaInfo);
            DisplayImage = displayImage;

            // MediaDate depends on _currentMediaInfo, which has just changed.
            RaisePropertyChanged(() => MediaDate);
        }

        /// <summary>
        /// Raises no notifications; the issue flags change only on the next
        /// UpdateImportItemIssueState call.
        /// </summary>
        public void SetMediaDuplicationOverride()
        {
            _mediaDuplicationTypeOverride = true;
        }

        /// <summary>
        /// Disposes the wrapped MediaInfo, which this view model treats as its own.
        /// </summary>
        public void Dispose()
        {
            MediaImportItemOriginal.MediaInfo.Dispose();
        }

        /// <summary>
        /// Equals 0x03FF, so it masks the ten lowest flag bits.
        /// </summary>
        private const int IMPORT_ISSUE_WARNING_THRESHOLD = 0x0400 - 1;
    }
}
