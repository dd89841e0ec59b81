/*
 * Declares an empty notification class whose only member is a parameterless constructor.
 */
using Evvovik.Sidexis.Business.Common;

namespace Evvovik.Business.Sidexis3GApp.Contracts
{
    public class PresentationSettingsNotification
    {
        public PresentationSettingsNotification()
        {
        }
    }
}
