/*
 * View model for the balloon indicator that holds its model and an open flag, both set through
 * CompareSetRaiseProperty. It starts open, and the close command only sets the flag to false, so
 * reopening needs an outside assignment to IsOpen.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    public class BalloonIndicatorViewModel : ViewModelBase, IBalloonIndicatorViewModel
    {
        private IBalloonIndicatorModel _model;
        private bool _isOpen;

        public BalloonIndicatorViewModel()
        {
            // Set through the property, so it already goes through CompareSetRaiseProperty during
            // construction.
            IsOpen = true;

            // Setup default command
            CloseIndicatorCommand = new FenterixUICommand(HandleCloseIndicator);
        }

        public IFenterixUICommand CloseIndicatorCommand { get; private set; }

        public bool IsOpen
        {
            get { return _isOpen; }
            set { CompareSetRaiseProperty(ref _isOpen, value, () => IsOpen); }
        }

        public IBalloonIndicatorModel Model
        {
            get { return _model; }
            set { CompareSetRaiseProperty(ref _model, value, () => Model); }
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private void HandleCloseIndicator(object obj)
        {
            IsOpen = false;
        }
    }
}
