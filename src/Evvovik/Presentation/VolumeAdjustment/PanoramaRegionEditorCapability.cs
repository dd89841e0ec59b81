/*
 * Opens the volume-adjustment screen for a volume. Execute asks the screen-model factory for a
 * model tied to the processing token, builds the panorama-curve and tilt-head view models over
 * that model's parts, and joins them in one screen view model and view. It then wraps the view for
 * the panorama exam context with help and registers it with the layout manager. One screen is
 * tracked at a time; a new Execute or a patient registration change removes the previous one
 * through TryUnregisterView.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.VolumeAdjustment.Resources.Properties;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Edit region volume for panorama acquisition.
    /// </summary>
    public class PanoramaRegionEditorCapability :
        NotifyPropertyChangedBase,
        IPanoramaRegionEditorCapability
    {
        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="layoutManager"></param>
        /// <param name="eventAggregator"></param>
        /// <param name="volumeAdjustmentScreenModelFactory"></param>
        /// <param name="splineComputationFactory"></param>
        /// <param name="loggerService"></param>
        /// <param name="mediaFrameViewModelFactory"></param>
        /// <param name="notifyPropertyChangedTalkThroughListener"></param>
        public PanoramaRegionEditorCapability(ILayoutManager layoutManager, IFenterixEventAggregator eventAggregator,
            IVolumeAdjustmentScreenModelFactory volumeAdjustmentScreenModelFactory,
            ISplineComputationFactory splineComputationFactory,
            ILoggerService loggerService, INotifyPropertyChangedListener changeListener,
           IMediaFrameViewModelFactory mediaFrameViewModelFactory,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener)
        {
            _layoutManager = layoutManager;
            _eventAggregator = eventAggregator;
            _volumeAdjustmentScreenModelFactory = volumeAdjustmentScreenModelFactory;
            _splineComputationFactory = splineComputationFactory;
            _loggerService = loggerService;
            _changeListener = changeListener;
            _mediaFrameViewModelFactory = mediaFrameViewModelFactory;
            _notifyPropertyChangedTalkThroughListener = notifyPropertyChangedTalkThroughListener;

            // A change in patient registration removes any open adjustment screen; the handler
            // runs on the UI thread, where the layout change is made.
            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(
                i => TryUnregisterView(),
                FenterixThreadOption.UIThread);
            // Each instance gets its own random Id when it is constructed.
            Id = Guid.NewGuid();
        }

        #endregion

        #region IFactoryCapability

        public Guid Id { get; private set; }

        public string Description
        {
            get { return Resources.Description; }
        }

        public bool CanExecute(IVolumeModel inputValue)
        {
            // Any non-null volume is accepted; nothing else about it is checked here.
            return inputValue != null;
        }

        public void Execute(IVolumeModel volume, ProcessingToken<PanoramaRegionEditorResult> processingToken)
        {
            // Removes the screen from an earlier call first, so repeated Execute calls leave only
            // the newest view registered.
            TryUnregisterView();
            // The processing token is handed only to the factory-built model; this class keeps no
            // reference to it.
            IVolumeAdjustmentScreenModel model = _volumeAdjustmentScreenModelFactory.Create(volume, processingToken);
            // Each child view model is built over its own part of the one screen model, with the
            // services injected into this class passed on.
            PanoramaCurveEditorViewModel panoramaCurveEditorViewModel = new PanoramaCurveEditorViewModel(model.PanoramaCurveEditorModel, _splineComputationFactory, _loggerService, _mediaFrameViewModelFactory, _eventAggregator, _changeListener);
            TiltHeadViewModel tiltHeadViewModel = new TiltHeadViewModel(model.TiltHeadModel, _mediaFrameViewModelFactory, _notifyPropertyChangedTalkThroughListener);
            VolumeAdjustmentScreenViewModel viewModel = new VolumeAdjustmentScreenViewModel(panoramaCurveEditorViewModel,tiltHeadViewModel);
            VolumeAdjustmentScreenView view = new VolumeAdjustmentScreenView();
            // Model is set before the view gets its view model, so when the view's setter assigns
            // DataContext the bindings already find a model.
            viewModel.Model = model;
            view.ViewModel = viewModel;

            // The wrapper is kept in a field so that TryUnregisterView can later remove exactly
            // this view.
            _postAcquisitionScreenView = new LayoutableView(view, ContextCategory.PanoramaExam);
            // Help uses the shared help file name and this module's help title; the last argument
            // is left empty.
            _postAcquisitionScreenView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename,
                Evvovik.VolumeAdjustment.Resources.Properties.Resources.HelpTitle, string.Empty);
            _layoutManager.RegisterView(_postAcquisitionScreenView);
        }

        /// <summary>
        /// Works when nothing is open: the layout call is skipped for null, and the field is
        /// cleared either way, so a second call does nothing.
        /// </summary>
        private void TryUnregisterView()
        {
            if (_postAcquisitionScreenView != null)
                _layoutManager.TryUnregisterView(_postAcquisitionScreenView);
            _postAcquisitionScreenView = null;
        }

        #endregion

        #region Fields

        private readonly ILayoutManager _layoutManager;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IVolumeAdjustmentScreenModelFactory _volumeAdjustmentScreenModelFactory;
        private readonly ISplineComputationFactory _splineComputationFactory;
        private readonly ILoggerService _loggerService;
        private readonly INotifyPropertyChangedListener _changeListener;
        private readonly IMediaFrameViewModelFactory _mediaFrameViewModelFactory;
        private readonly INotifyPropertyChangedTalkThroughListener _notifyPropertyChangedTalkThroughListener;
        /// <summary>
        /// Screen currently registered by Execute, or null when none is open; set in Execute and
        /// cleared in TryUnregisterView.
        /// </summary>
        private LayoutableView _postAcquisitionScreenView;

        #endregion
    }
}
