/*
 * Reads the HIPAA configuration once and keeps its five visibility flags: card ID, last name,
 * first name, birth date and patient image. Equals compares all five flags, so two snapshots are
 * equal when their settings are identical.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace Evvovik.Api.Planning.V3.Runtime.Settings
{
    public sealed class HipaaInfo
    {
        internal HipaaInfo(IHipaaConfigurationGateway hipaaConfigurationGateway)
        {
            // The gateway is queried only here, and the copied flags never update afterwards.
            var hipaaConfiguration = hipaaConfigurationGateway.GetHipaaConfiguration();
            ShowCardId = hipaaConfiguration.ShowCardId;
            ShowLastName = hipaaConfiguration.ShowLastName;
            ShowFirstName = hipaaConfiguration.ShowFirstName;
            ShowBirthDate = hipaaConfiguration.ShowBirthDate;
            ShowPatientImage = hipaaConfiguration.ShowPatientImage;
        }

        public bool ShowCardId { get; private set; }

        public bool ShowLastName { get; private set; }

        public bool ShowFirstName { get; private set; }

        public bool ShowBirthDate { get; private set; }

        public bool ShowPatientImage { get; private set; }

        public override bool Equals(object obj)
        {
            // The type pattern fails for null or any other type, so Equals then returns false.
            if (!(obj is HipaaInfo it))
            {
                return false;
            }
            return ShowCardId == it.ShowCardId &&
                   ShowLastName == it.ShowLastName &&
                   ShowFirstName == it.ShowFirstName &&
                   ShowBirthDate == it.ShowBirthDate &&
                   ShowPatientImage == it.ShowPatientImage;
        }
    }
}
