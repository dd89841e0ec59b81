using System;
using System.Windows.Input;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;
using Evvovik.Sidexis3GApp.Resources.Properties;

namespace Evvovik.Presentation.Sidexis3GApp.License
{
    /// <summary>
    /// View model of the registration view: the entered registration number is stored through the licence model, which
    /// keeps only a number that passes its check for this product type; the view closes once the model no longer
    /// requires a registration, or when the user puts it off.
    /// </summary>
    public class RegNoLicenseViewModel : ViewModelBase, IRegNoLicenseViewModel
    {
        private readonly IRegNoLicenseModel _regNoLicenseModel;
        private string _registrationNumber;

        public RegNoLicenseViewModel(IRegNoLicenseModel regNoLicenseModel)
        {
            _regNoLicenseModel = regNoLicenseModel;
            OkCommand = new FenterixUICommand(Register);
            RemindLaterCommand = new FenterixUICommand(() => Closed?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Closed;

        public string Title => Resources.Label_LicenseTitle;

        public string BodyText => Resources.Label_LicenseDescr;

        public string RemindLaterText => Resources.Button_LicenseRemindMe;

        public string RegistrationNumber
        {
            get { return _registrationNumber; }
            set { CompareSetRaiseProperty(ref _registrationNumber, value, () => RegistrationNumber); }
        }

        public ICommand OkCommand { get; }

        public ICommand RemindLaterCommand { get; }

        private void Register()
        {
            long number;
            if (long.TryParse(RegistrationNumber?.Trim(), out number))
                _regNoLicenseModel.SaveRegistration(new RegistrationInfo { RegistrationNumber = number });

            if (!_regNoLicenseModel.RegistrationRequired())
                Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
