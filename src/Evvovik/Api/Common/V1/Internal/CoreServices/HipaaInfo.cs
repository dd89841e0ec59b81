using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// Snapshot of the patient privacy configuration, read once when constructed.
    /// </summary>
    internal class HipaaInfo : Api.Common.V1.CoreServices.IHipaaInfo
    {
        private readonly bool _showLastName;
        private readonly bool _showFirstName;
        private readonly bool _showBirthDate;
        private readonly bool _showPatientImage;
        private readonly bool _showCardId;

        public HipaaInfo(IHipaaConfigurationGateway hipaaConfigurationGateway)
        {
            var hipaaConfiguration = hipaaConfigurationGateway.GetHipaaConfiguration();
            _showFirstName = hipaaConfiguration.ShowFirstName;
            _showLastName = hipaaConfiguration.ShowLastName;
            _showBirthDate = hipaaConfiguration.ShowBirthDate;
            _showPatientImage = hipaaConfiguration.ShowPatientImage;
            _showCardId = hipaaConfiguration.ShowCardId;
        }

        public bool ShowCardId
        {
            get { return _showCardId; }
        }

        public bool ShowLastName
        {
            get { return _showLastName; }
        }

        public bool ShowFirstName
        {
            get { return _showFirstName; }
        }

        public bool ShowBirthDate
        {
            get { return _showBirthDate; }
        }

        public bool ShowPatientImage
        {
            get { return _showPatientImage; }
        }

        /// <summary>
        /// Equality compares all five flags, so two snapshots of the same configuration are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var hipaaInfo = obj as HipaaInfo;
            if (hipaaInfo == null) { return false; }

            return ShowCardId == hipaaInfo.ShowCardId
            && ShowLastName == hipaaInfo.ShowLastName
            && ShowFirstName == hipaaInfo.ShowFirstName
            && ShowBirthDate == hipaaInfo.ShowBirthDate
            && ShowPatientImage == hipaaInfo.ShowPatientImage;
        }
    }
}
