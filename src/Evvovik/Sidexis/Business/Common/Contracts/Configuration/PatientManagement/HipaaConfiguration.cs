/*
 * Contracts for reading, saving and obtaining the patient-field visibility settings, plus an
 * extension that turns those settings into a placeholder template string.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement
{
    public interface IHipaaConfiguration
    {
        bool ShowCardId { get; }

        bool ShowLastName { get; }

        bool ShowFirstName { get; }

        bool ShowBirthDate { get; }

        bool ShowPatientImage { get; }
    }

    public interface IHipaaConfigurationWriter
    {
        void SaveHipaaConfiguration(bool showCardId, bool showLastName, bool showFirstName, bool showBirthDate, bool showPatientImage);
    }

    public interface IHipaaConfigurationGateway
    {
        IHipaaConfiguration GetHipaaConfiguration();
    }

    public static class HipaaConfigurationExtensions
    {
        // replace placeholders with travLib
        // PATIENTID_1               --> $PatientID$
        // $LASTNAME_1$ $FIRSTNAME_1$  $BIRTHDATE_1  --> $LastName$, $FirstName$ *$Birthdate_short$
        public static string ToHipaaString(this IHipaaConfiguration config)
        {
            // separator starts empty and is set only after a part is appended, so the first part
            // never gets a leading separator. The birth date always uses its own " *" prefix.
            // Example: card id plus first name give "$PatientID$ - $FirstName$". All four flags
            // give "$PatientID$ - $LastName$, $FirstName$ *$Birthdate_short$". A null config gives
            // an empty string.
            string separator = string.Empty;
            string name = string.Empty;
            if (null != config)
            {
                if (config.ShowCardId)
                {
                    name += "$PatientID$";
                    separator = " - ";
                }

                if (config.ShowLastName)
                {
                    name += separator + "$LastName$";
                    separator = ", ";
                }

                if (config.ShowFirstName)
                {
                    name += separator + "$FirstName$";
                }

                if (config.ShowBirthDate)
                {
                    name += " *$Birthdate_short$";
                }
            }

            return name;
        }       
    }
}
