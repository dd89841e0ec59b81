/*
 * Holds five patient-field visibility flags as a versionable configuration object that raises
 * property-change notifications. Every setter goes through the base class's
 * CompareSetRaiseProperty with a lambda naming the property. TypeIdentifier returns the fixed
 * VersionedTypeIdentifier for every instance.
 */
using System.Linq.Expressions;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace Evvovik.Sidexis.Business.Common.Configuration.PatientManagement
{
    [ExportFenterixObject(typeof(IVersionableConfiguration))]
    public sealed class HipaaConfiguration : NotifyPropertyChangedBase, IVersionableConfiguration, IHipaaConfiguration
    {
        public const string VersionedTypeIdentifier = "HipaaConfiguration";

        /// <summary>
        /// ShowCardId starts as false, while the other four flags start as true, so a fresh
        /// instance hides only the card id.
        /// </summary>
        private bool _showCardId;
        private bool _showLastName = true;
        private bool _showFirstName = true;
        private bool _showBirthDate = true;
        private bool _showPatientImage = true;

        public bool ShowCardId
        {
            get { return _showCardId; }
            // The lambda gives CompareSetRaiseProperty the property to report on; a rename must
            // keep the lambda pointing at the same property.
            set { CompareSetRaiseProperty(ref _showCardId, value, () => ShowCardId); }
        }

        public bool ShowLastName
        {
            get { return _showLastName; }
            set { CompareSetRaiseProperty(ref _showLastName, value, () => ShowLastName); }
        }

        public bool ShowFirstName
        {
            get { return _showFirstName; }
            set { CompareSetRaiseProperty(ref _showFirstName, value, () => ShowFirstName); }
        }

        public bool ShowBirthDate
        {
            get { return _showBirthDate; }
            set { CompareSetRaiseProperty(ref _showBirthDate, value, () => ShowBirthDate); }
        }

        public bool ShowPatientImage
        {
            get { return _showPatientImage; }
            set { CompareSetRaiseProperty(ref _showPatientImage, value, () => ShowPatientImage); }
        }

        public string TypeIdentifier
        {
            // Every instance returns the same constant, so stored configurations of this type
            // share one identifier.
            get { return VersionedTypeIdentifier; }
        }
    }
}
