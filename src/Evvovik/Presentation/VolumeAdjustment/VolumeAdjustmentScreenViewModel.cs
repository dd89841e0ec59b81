/*
 * Backs the volume-adjustment screen. It exposes the panorama-curve and tilt-head view models for
 * the two tabs and tells the screen model which mode to use when the selected tab changes. It also
 * offers confirm and cancel commands. Both commands dispose the two child view models before
 * passing the outcome to the model, so Model must be set before either one runs.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts;
using System;
using System.Windows.Input;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// ViewModel for <see cref="IVolumeAdjustmentScreenViewModel"/>
    /// </summary>
    public class VolumeAdjustmentScreenViewModel :
        NotifyPropertyChangedBase,
        IVolumeAdjustmentScreenViewModel
    {
        private readonly IPanoramaCurveEditorViewModel _panoramaCurveEditorViewModel;
        private readonly ITiltHeadViewModel _tiltHeadViewModel;
        private readonly IFenterixUICommand _confirmCommand;
        private readonly IFenterixUICommand _cancelCommand;
        private IVolumeAdjustmentScreenModel _model;

        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="panoramaCurveEditorViewModel"></param>
        /// <param name="tiltHeadViewModel"></param>
        public VolumeAdjustmentScreenViewModel(IPanoramaCurveEditorViewModel panoramaCurveEditorViewModel,ITiltHeadViewModel tiltHeadViewModel)
        {
            _panoramaCurveEditorViewModel = panoramaCurveEditorViewModel;
            _tiltHeadViewModel = tiltHeadViewModel;
            // Both commands are always enabled, because their predicates return true.
            _cancelCommand = new FenterixUICommand(x => ExecuteCancelCommand(), x => true);
            _confirmCommand = new FenterixUICommand(x => ExecuteConfirmCommand(), x => true);

            if (DesignTime.IsInDesignMode == false)
                this.RegisterForDebug();
        }

        #endregion Constructors

        #region IViewModel<IVolumeAdjustmentScreenModel>

        public IPanoramaCurveEditorViewModel PanoramaCurveEditorViewModel
        {
            get { return _panoramaCurveEditorViewModel; }
        }

        public ITiltHeadViewModel TiltHeadViewModel
        {
            get { return _tiltHeadViewModel; }
        }

        /// <summary>
        /// Starts at 1, which maps to the panorama-curve branch below; no switch call is made for
        /// this initial value.
        /// </summary>
        private int _currentTabIndex = 1;
        public int CurrentTabIndex
        {
            get { return _currentTabIndex; }
            set
            {
                // The model switch is queued on the dispatcher and runs after this setter returns,
                // so the property change is raised first. It is queued even when the value is
                // unchanged, because it comes before the comparison. Index 0 selects the tilt
                // head; any other value, such as 1 or 2, selects the panorama curve.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (value == 0)
                    {
                        Model.SwitchToTiltHead();
                    }
                    else
                    {
                        Model.SwitchToPanoramaCurve();
                    }

                }));
                CompareSetRaiseProperty(ref _currentTabIndex, value, () => CurrentTabIndex);
            }
        }

        #region CancelCommand

        /// <summary>
        /// Cancels the post acquisition task.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        #endregion

        #region ConfirmCommand

        /// <summary>
        /// Confirms the task.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get { return _confirmCommand; }
        }

        #endregion

        public IVolumeAdjustmentScreenModel Model
        {
            get { return _model; }
            set { CompareSetRaiseProperty(ref _model, value, () => Model); }
        }

        #endregion IViewModel<IVolumeAdjustmentScreenModel>

        #region Methods

        /// <summary>
        /// The child view models are disposed before the model is told, so they must not be used
        /// after confirm.
        /// </summary>
        private void ExecuteConfirmCommand()
        {
            _panoramaCurveEditorViewModel.Dispose();
            _tiltHeadViewModel.Dispose();
            Model.OnConfirmCommand();
        }

        private void ExecuteCancelCommand()
        {
            _panoramaCurveEditorViewModel.Dispose();
            _tiltHeadViewModel.Dispose();
            // Follows the same order as confirm and ends with the model's cancel handling.
            Model.OnCancelCommand();
        }

        #endregion Methods
    }
}
