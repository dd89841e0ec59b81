/*
 * Holds the five Show flags of HipaaConfiguration with the same defaults and the same setter
 * pattern, but without the UseOn flags. The class is sealed, and it reports the same type
 * identifier string as HipaaConfiguration.
 */
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.Contracts.Configuration.PatientManagement
{
    public sealed class HipaaConfiguration_V1 : NotifyPropertyChangedBase, IVersionableConfiguration
    {
        /// <summary>
        /// Identical to HipaaConfiguration.VersionedTypeIdentifier, so both types share one
        /// identifier.
        /// </summary>
        public const string VersionedTypeIdentifier = "HipaaConfiguration";

        private bool _showCardId;

        public bool ShowCardId
        {
            get => _showCardId;
            set => CompareSetRaiseProperty(ref _showCardId, value, () => ShowCardId);
        }

        /// <summary>
        /// Only ShowCardId defaults to false here, and the remaining Show flags start true.
        /// </summary>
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

        public string TypeIdentifier => VersionedTypeIdentifier;
    }
}
