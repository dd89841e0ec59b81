/*
 * Holds five flags, one per patient detail such as card id, names, birth date and picture, saying
 * whether to show it.
 */
namespace Evvovik.Api.AppServices.V5.Types.Environment
{
    public class HipaaInformation
    {
        public bool ShowCardId { get; set; }

        public bool ShowLastName { get; set; }

        public bool ShowFirstName { get; set; }

        public bool ShowBirthDate { get; set; }

        public bool ShowPatientImage { get; set; }
    }
}
