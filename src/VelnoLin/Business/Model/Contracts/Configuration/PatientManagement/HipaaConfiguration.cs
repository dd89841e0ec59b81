/*
 * Holds eight boolean settings as bindable properties. Its setters pass the backing field, the new
 * value and a lambda naming the property to the base class's CompareSetRaiseProperty. The class is
 * non-abstract, has an implicit public parameterless constructor and implements
 * IVersionableConfiguration, so it fits the typed load and store members of
 * IFenterixCategorizedConfiguration. Five Show flags are followed by three UseOn flags, and the
 * UseOn flags are what set this class apart from HipaaConfiguration_V1.
 */
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.Contracts.Configuration.PatientManagement
{
    public class HipaaConfiguration : NotifyPropertyChangedBase, IVersionableConfiguration
    {
        /// <summary>
        /// This holds the same string as HipaaConfiguration_V1's constant, so both classes report
        /// one TypeIdentifier.
        /// </summary>
        public const string VersionedTypeIdentifier = "HipaaConfiguration";

        /// <summary>
        /// ShowCardId starts false, while the other four Show flags start true.
        /// </summary>
        private bool _showCardId;

        public bool ShowCardId
        {
            get => _showCardId;
            set => CompareSetRaiseProperty(ref _showCardId, value, () => ShowCardId);
        }

        private bool _showLastName = true;

        public bool ShowLastName
        {
            get => _showLastName;
            set => CompareSetRaiseProperty(ref _showLastName, value, () => ShowLastName);
        }

        private bool _showFirstName = true;

        public bool ShowFirstName
        {
            get => _showFirstName;
            set => CompareSetRaiseProperty(ref _showFirstName, value, () => ShowFirstName);
        }

        private bool _showBirthDate = true;

        public bool ShowBirthDate
        {
            get => _showBirthDate;
            set => CompareSetRaiseProperty(ref _showBirthDate, value, () => ShowBirthDate);
        }

        private bool _showPatientImage = true;

        public bool ShowPatientImage
        {
            get => _showPatientImage;
            set => CompareSetRaiseProperty(ref _showPatientImage, value, () => ShowPatientImage);
        }

        /// <summary>
        /// The three UseOn flags start false and have no counterpart in HipaaConfiguration_V1.
        /// </summary>
        private bool _useOnPatientTables;

        public bool UseOnPatientTables
        {
            get => _useOnPatientTables;
            set => CompareSetRaiseProperty(ref _useOnPatientTables, value, () => UseOnPatientTables);
        }

        private bool _useOnPatientDetails;

        public bool UseOnPatientDetails
        {
            get => _useOnPatientDetails;
            set => CompareSetRaiseProperty(ref _useOnPatientDetails, value, () => UseOnPatientDetails);
        }

        private bool _useOnPatientDisplay;

        public bool UseOnPatientDisplay
        {
            get => _useOnPatientDisplay;
            set => CompareSetRaiseProperty(ref _useOnPatientDisplay, value, () => UseOnPatientDisplay);
        }

        /// <summary>
        /// Returns the shared constant, so every instance reports the same identifier whatever its
        /// flag values.
        /// </summary>
        public string TypeIdentifier => VersionedTypeIdentifier;
    }
}
