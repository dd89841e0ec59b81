/*
 * Edits which patient fields are shown under HIPAA rules. The values start from the gateway's
 * stored configuration and are persisted only when SaveConfiguration is called. Each flag setter
 * raises change notification and then reruns the global validation. That validation reports the
 * error text through one callback and the modified state through the other. Modification is found
 * by reading the gateway again each time and comparing all five flags, so no baseline is cached.
 */
using System;
using VelnoLin.Presentation.Common;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

//ReSharper disable once CheckNamespace
namespace Evvovik.Presentation.PatientManagement
{
    public class HipaaConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Receives the current error text after every validation; an empty string means the
        /// settings are valid.
        /// </summary>
        private readonly Action<string> _onValidChanged;
        /// <summary>
        /// Receives, after every validation, whether any flag differs from the gateway's stored
        /// configuration.
        /// </summary>
        private readonly Action<bool> _onModifiedChanged;
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        private readonly IHipaaConfigurationWriter _hipaaConfigurationWriter;

        private string _globalErrorString;
        private string _globalInfoString;
        private bool _showCardId;
        private bool _showLastName;
        private bool _showFirstName;
        private bool _showBirthDate;
        private bool _showPatientImage;

        public HipaaConfigViewModel(IHipaaConfigurationGateway hipaaConfigurationGateway, IHipaaConfigurationWriter hipaaConfigurationWriter,
            Action<string> onValidChanged, Action<bool> onModifiedChanged)
        {
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _hipaaConfigurationWriter = hipaaConfigurationWriter;
            _onValidChanged = onValidChanged;
            _onModifiedChanged = onModifiedChanged;

            //get configuration from gateway
            var hipaaConfiguration = _hipaaConfigurationGateway.GetHipaaConfiguration();
            // Backing fields are set directly so the constructor raises no property notifications;
            // validation runs once afterward.
            _showCardId = hipaaConfiguration.ShowCardId;
            _showLastName = hipaaConfiguration.ShowLastName;
            _showFirstName = hipaaConfiguration.ShowFirstName;
            _showBirthDate = hipaaConfiguration.ShowBirthDate;
            _showPatientImage = hipaaConfiguration.ShowPatientImage;

            // Informs both callbacks of the initial state; they are invoked without a null check,
            // so both must be supplied.
            GlobalErrorValidation();
        }

        public bool ShowCardId
        {
            get { return _showCardId; }
            set
            {
                // Validation runs after every assignment, whatever the comparison decides, so both
                // callbacks fire on each set.
                CompareSetRaiseProperty(ref _showCardId, value, () => ShowCardId);
                GlobalErrorValidation();
            }
        }


        public bool ShowLastName
        {
            get { return _showLastName; }
            set
            {
                CompareSetRaiseProperty(ref _showLastName, value, () => ShowLastName);
                GlobalErrorValidation();
            }
        }
        public bool ShowFirstName
        {
            get { return _showFirstName; }
            set
            {
                CompareSetRaiseProperty(ref _showFirstName, value, () => ShowFirstName);
                GlobalErrorValidation();
            }
        }

        public bool ShowBirthDate
        {
            get { return _showBirthDate; }
            set
            {
                CompareSetRaiseProperty(ref _showBirthDate, value, () => ShowBirthDate);
                GlobalErrorValidation();
            }
        }


        public bool ShowPatientImage
        {
            get { return _showPatientImage; }
            set
            {
                CompareSetRaiseProperty(ref _showPatientImage, value, () => ShowPatientImage);
                GlobalErrorValidation();
            }
        }

        public string GlobalErrorString
        {
            get { return _globalErrorString; }
            set { CompareSetRaiseProperty(ref _globalErrorString, value, () => GlobalErrorString); }
        }

        public string GlobalInfoString
        {
            get { return _globalInfoString; }
            set { CompareSetRaiseProperty(ref _globalInfoString, value, () => GlobalInfoString); }
        }

        public void SaveConfiguration()
        {
            // Writes the five current flags in card ID, last name, first name, birth date, patient
            // image order; GlobalErrorString is not consulted here.
            _hipaaConfigurationWriter.SaveHipaaConfiguration(ShowCardId, ShowLastName, ShowFirstName, ShowBirthDate, ShowPatientImage);
        }

        private void GlobalErrorValidation()
        {
            //global validation
            GlobalErrorString = (!ShowLastName || !ShowFirstName || !ShowBirthDate) && !ShowCardId ? Resources.NoElementExceptPatientImageSelected : GlobalErrorString = string.Empty;

            // The error text is reported before the modified state.
            _onValidChanged(GlobalErrorString);
            _onModifiedChanged(IsModified());
        }

        private bool IsModified()
        {
            // Reads the stored configuration afresh on every call, so each flag change costs one
            // gateway read.
            var hipaaConfiguration = _hipaaConfigurationGateway.GetHipaaConfiguration();

            // Returns true at the first differing flag; false only when all five match the stored
            // values.
            if (hipaaConfiguration.ShowCardId != ShowCardId)
            {
                return true;
            }
            if (hipaaConfiguration.ShowFirstName != ShowFirstName)
            {
                return true;
            }
            if (hipaaConfiguration.ShowLastName != ShowLastName)
            {
                return true;
            }
            if (hipaaConfiguration.ShowBirthDate != ShowBirthDate)
            {
                return true;
            }
            if (hipaaConfiguration.ShowPatientImage != ShowPatientImage)
            {
                return true;
            }

            return false;
        }
    }
}
