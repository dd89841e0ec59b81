/*
 * Drives a three-step dialog for moving media to another patient: patient selection, media
 * confirmation, and result. Step holds the step object being shown, and NextStepCommand advances
 * from one step to the next. On each move it resets Header, NextStepLabel and IsCancelVisible.
 * Initialize must run before the dialog is used, since it stores the selected media, its root and
 * the close callback that HandleNextStep and HandleClose rely on. On a successful move,
 * MediaMovedHelper clears the moved media from the session, and a notification carrying their
 * Guids is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Imaging;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.ImportModule.Resources;

namespace Evvovik.Presentation.PatientManagement
{
	public class MoveMediaViewModel : NotifyPropertyChangedBase, IMoveMediaViewModel
	{
        private readonly IPatientManager _patientManager;
        private readonly IMediaManager _mediaManager;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly MediaMovedHelper _mediaMovedHelper;
        private readonly INotificationClient _notificationClient;
        private readonly IImageRepository _imageRepository;

        private readonly IPatientListSelectionViewModel _patientSelection;
        private readonly MoveMediaMediaSelectionStepViewModel _mediaSelectionStep;
        private readonly ResultStepViewModel _resultStep;
        /// <summary>
        /// Holds one of the three step objects. CanHandleNextStep and HandleNextStep tell the phase
        /// apart by comparing references against it.
        /// </summary>
        private object _step;

        private string _header;
        private IPatientModel _patientInfo;
        private IMediaBaseModelRoot _mediaRoot;
        private IMediaBaseModel _selectedMedia;
        /// <summary>
        /// Static and so shared by every instance. The constructor assigns it only while it is
        /// still null, so the first instance's logger service wins.
        /// </summary>
        private static ILogger _logger;
        private string _nextStepLabel;
        private bool _isCancelVisible;
        /// <summary>
        /// Null means the viewset query has not run yet for the current media. Initialize resets
        /// it.
        /// </summary>
        private bool? _isViewSet;
        /// <summary>
        /// The patient list selection from before the dialog opened. HandleClose uses it to restore
        /// the list.
        /// </summary>
        private IPatientListPresentationItem _originalSelectedItem;

        public MoveMediaViewModel(IPatientListSelectionViewModel displayModel, IPatientManager patientManager, IMediaManager mediaManager, INotificationClient notificationClient, IImageRepository imageRepository, ILoggerService loggerService, IViewsetQueryService viewsetQueryService, MediaMovedHelper mediaMovedHelper)
        {
            _notificationClient = notificationClient;
            _imageRepository = imageRepository;
            _viewsetQueryService = viewsetQueryService;
            _mediaMovedHelper = mediaMovedHelper;
            _mediaManager = mediaManager;
            _patientManager = patientManager;
            _patientSelection = displayModel;
            _logger = _logger ?? loggerService.GetLogger(GetType());
			Step = _patientSelection;
            _mediaSelectionStep = new MoveMediaMediaSelectionStepViewModel();
            _resultStep = new ResultStepViewModel();

            CancelCommand = new FenterixCommand(HandleClose, arg => true);
            NextStepCommand = new FenterixCommand(HandleNextStep, CanHandleNextStep);

            // The subscribe helper removes the handler before adding it. Because of that, calling
            // it here and again in Initialize leaves a single handler attached.
            SubscribePatientSelectionEvents();
        }

        public string Header
        {
            get { return _header; }
            private set { CompareSetRaiseProperty(ref _header, value, () => Header); }
        }

        public object Step
        {
            get { return _step; }
            private set { CompareSetRaiseProperty(ref _step, value, () => Step); }
        }

        public IFenterixCommand CancelCommand { get; private set; }
        public IFenterixCommand NextStepCommand { get; private set; }
        public string NextStepLabel
        {
            get { return _nextStepLabel; }
            set { CompareSetRaiseProperty(ref _nextStepLabel, value, () => NextStepLabel); }
        }

	    public bool IsCancelVisible
	    {
	        get { return _isCancelVisible; }
            set { CompareSetRaiseProperty(ref _isCancelVisible, value, () => IsCancelVisible); }
        }

	    /// <summary>
	    /// Set only by Initialize. It stays null on an instance that was never initialized, hence
	    /// the null-conditional call in HandleClose.
	    /// </summary>
	    private Action CloseAction { get; set; }

	    public void Initialize(Action handleClose, IMediaBaseModel selectedMedia)
	    {
	        CloseAction = handleClose;

	        _selectedMedia = selectedMedia;
            // The move and the viewset checks work on the root node, so the whole media tree
            // moves, not just the selected node.
            _mediaRoot = selectedMedia.RootNode;
            Step = _patientSelection;
            IsCancelVisible = true;
            // Clearing the cache makes IsViewSet query the service again for the newly given
            // media.
            _isViewSet = null;
	        NextStepLabel = Manager.Instance.GetString("NextStepLabelChoose");
	        Header = Manager.Instance.GetString("MoveMediaHeader");

	        SubscribePatientSelectionEvents();
	        // The selection is remembered, then cleared together with _patientInfo. This keeps
	        // Next disabled until the user picks a target patient.
	        _originalSelectedItem = _patientSelection.PatientListModel.SelectedItem;
            _patientSelection.PatientListModel.SelectedItem = null;
            _patientInfo = null;
        }

        private void SubscribePatientSelectionEvents()
        {
            _patientSelection.PatientListModel.SelectedItemChanged -= HandleSelectedPatientChanged;
            _patientSelection.PatientListModel.SelectedItemChanged += HandleSelectedPatientChanged;
        }

        private void UnSubscribePatientSelectionEvents()
        {
            _patientSelection.PatientListModel.SelectedItemChanged -= HandleSelectedPatientChanged;
        }

        private void HandleSelectedPatientChanged(object sender, EventArgs e)
        {
            // A cleared selection also clears _patientInfo. The command state is then re-evaluated
            // so the Next button follows the selection.
            _patientInfo = _patientSelection.PatientListModel.SelectedItem != null
                ? _patientSelection.PatientListModel.SelectedItem.PatientModel
                : null;
            NextStepCommand.RaiseCanExecuteChangedEvent();
        }

        private bool CanHandleNextStep(object arg)
        {
            // On the patient step, Next needs a picked patient and a current patient whose keys
            // differ, so moving media to the same patient is not offered. The confirmation and
            // result steps always allow Next.
            if (Step == _patientSelection && _patientInfo != null && _patientManager.CurrentPatientModel != null && _patientInfo.Key != _patientManager.CurrentPatientModel.Key) return true;
            if (Step == _mediaSelectionStep) return true;
            if (Step == _resultStep) return true;
            return false;
        }

        public bool IsViewSet
        {
            get
            {
                // Evaluated lazily on first read and cached until Initialize resets it.
                if (_isViewSet == null) _isViewSet = _viewsetQueryService.IsMediaPartOfViewset(_mediaRoot);
                return _isViewSet ?? false;
            }
        }

        private void HandleNextStep(object obj)
        {
            // Holds every root linked through the viewset, or just the selected root when there is
            // none.
            var mediaToMove = GetAllRelevantRoots(_mediaRoot);

            if (Step == _patientSelection)
            {
                // Detaching here stops later list selection changes from altering _patientInfo
                // while the user confirms the move.
                UnSubscribePatientSelectionEvents();
                var images = new List<BitmapSource>();
                foreach (var media in mediaToMove)
                {
                    images.Add(GetPreviewImage(media));
                }

                // The selected media's own preview is preferred, and the root's preview is used
                // only when it has none.
                _mediaSelectionStep.Initialize(_patientSelection.PatientCardData, images, _selectedMedia.PreviewImage ?? GetPreviewImage(_mediaRoot));
                // Viewset media move as a group, so the single-image mode is used only for media
                // outside a viewset.
                _mediaSelectionStep.IsSingleImageSelected = !IsViewSet;
                Step = _mediaSelectionStep;
                IsCancelVisible = true;

                NextStepLabel = Manager.Instance.GetString("NextStepLabelConfirm");
                Header = IsViewSet
                    ? Manager.Instance.GetString("MoveTemplateSelectionHeader")
                    : Manager.Instance.GetString("MoveMediaSelectionHeader");
            }
            else if (Step == _mediaSelectionStep)
            {
                String statusMessage;
                bool result;
                // Only a lock failure is turned into a failure result with its own message. Any
                // other exception from MoveMedia leaves this method.
                try
                {
                    result = _mediaManager.MoveMedia(_mediaRoot, _patientInfo);
                    statusMessage = result ? Manager.Instance.GetString("MoveMediaResultMessageSuccess") : Manager.Instance.GetString("MoveMediaResultMessageFailure");
                }
                catch (FenterixLockMediaException exception)
                {
                    result = false;
                    _logger.WarnFormat("Could not move media. Media is already open on another station and can not be locked. Message: {0}", exception.StackTrace);
                    statusMessage = Manager.Instance.GetString("MoveMediaResultMessageFailureOpen");
                }

                // Session cleanup and the notification happen only on success, and both use the
                // full set of moved roots.
                if (result)
                {
                    _mediaMovedHelper.OnMediaMoved(mediaToMove);
                    _notificationClient.Inform(new MediaMovedNotification(mediaToMove.Select(it=>it.Guid).ToList()));
                }

                _resultStep.Initialize(statusMessage);
                Step = _resultStep;
                // The result step offers only Next, and pressing it there closes the dialog
                // through HandleClose.
                IsCancelVisible = false;
                NextStepLabel = Manager.Instance.GetString("NextStepLabelConfirm");
                Header = result
                    ? Manager.Instance.GetString("MoveMediaSuccessHeader")
                    : Manager.Instance.GetString("MoveMediaFailureHeader");
            }
            else if (Step == _resultStep)
            {
                HandleClose(null);
            }
        }

        private IList<IMediaBaseModelRoot> GetAllRelevantRoots(IMediaBaseModelRoot media)
        {
            // For example, if the viewset yields three Guids and two of them belong to the same
            // root, Distinct reduces the result to two roots.
            var otherRootGuids = _viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(media);
            if (otherRootGuids != null && otherRootGuids.Any())
            {
                return otherRootGuids.Select(it => _mediaManager.GetMediaModel<IMediaBaseModel>(it).RootNode).Distinct().ToList();
            }

            // A null or empty viewset result means only the given root is moved.
            return new List<IMediaBaseModelRoot> {media};
        }

        private void HandleClose(object obj)
        {
            UnSubscribePatientSelectionEvents();
            if (_originalSelectedItem != null)
            {
                // The original item is found again by patient key, because the list may hold
                // different item instances by now. If no item matches, the first item is selected,
                // which is null for an empty list.
                var item = _patientSelection.PatientListModel.VirtualPatientList.FirstOrDefault(x => x.PatientModel?.Key == _originalSelectedItem.PatientModel.Key);
                if (item != null)
                {
                    _patientSelection.PatientListModel.SelectedItem = item;
                }
                else
                {
                    _patientSelection.PatientListModel.SelectedItem = _patientSelection.PatientListModel.VirtualPatientList.FirstOrDefault();
                }
            }
            CloseAction?.Invoke();
        }

        private BitmapImage GetPreviewImage(IMediaBaseModelRoot mediaBaseModel)
        {
            // The cast requires the root to implement IMediaBaseModelInternal. When the root has
            // no preview path, the first non-empty path in its tree is used. If none has one, null
            // is passed to the image repository.
            var mediaBase = ((IMediaBaseModelInternal)mediaBaseModel).MediaBase;
            var previewPath = mediaBase.PreviewFilePath.IsNotNullOrEmpty() ? 
                mediaBase.PreviewFilePath : mediaBaseModel.GetSelfAndAllChildrenModels().OfType<IMediaBaseModelInternal>().Select(it => it.MediaBase.PreviewFilePath).FirstOrDefault(it => it.IsNotNullOrEmpty());
           return _imageRepository.GetPreviewImage(previewPath);
        }
    }
}
