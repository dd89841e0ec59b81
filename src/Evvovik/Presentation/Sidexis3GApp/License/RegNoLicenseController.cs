using System;
using System.Windows;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.License.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;
using WELVEZA.License;

namespace Evvovik.Presentation.Sidexis3GApp.License
{
    /// <summary>
    /// The registration check of the application: on each licence check event (at start-up and whenever no patient is
    /// registered any more) it asks the licence model whether a registration is required and, if so, locks the shell
    /// with the registration view until the view is done. The client key passes when no registration is required.
    /// </summary>
    public class RegNoLicenseController : IRegNoLicenseController
    {
        private readonly IRegNoLicenseModel _regNoLicenseModel;
        private readonly IRegNoLicenseViewModel _viewModel;
        private readonly IUserInputController _userInputController;
        private IDisposable _lock;

        public RegNoLicenseController(IRegNoLicenseModel regNoLicenseModel, IRegNoLicenseViewModel viewModel,
                                      IUserInputController userInputController, IFenterixEventAggregator eventAggregator)
        {
            _regNoLicenseModel = regNoLicenseModel;
            _viewModel = viewModel;
            _userInputController = userInputController;
            _viewModel.Closed += (s, e) => ReleaseLock();
            eventAggregator.GetEvent<LicenseEvents.CheckLicenseEvent>().Subscribe(OnCheckLicense, FenterixThreadOption.UIThread, true);
        }

        public bool CheckClientKey()
        {
            return !_regNoLicenseModel.RegistrationRequired();
        }

        private void OnCheckLicense(string _)
        {
            // One registration view at a time.
            if (_lock != null || CheckClientKey())
                return;

            _lock = _userInputController.Lock(
                lockHandle => new RegNoLicenseView
                {
                    ViewModel = _viewModel,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch
                },
                false,
                false);
        }

        private void ReleaseLock()
        {
            var held = _lock;
            _lock = null;
            held?.Dispose();
        }
    }
}
