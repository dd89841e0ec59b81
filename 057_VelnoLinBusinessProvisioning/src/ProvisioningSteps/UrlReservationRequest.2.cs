using System.Security.Principal;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class UrlReservationRequest : IActionRequest
    {
        /// <summary>
        /// The reservation is granted to a SID rather than an account name.
        /// </summary>
        public UrlReservationRequest(string url, SecurityIdentifier sid)
        {
            Url = url;
            User = sid;
        }

        public string Url { get; private set; }

        public SecurityIdentifier User { get; private set; }

        public string ToLogMessageInternal()
        {
            return string.Format("URL: '{0}'. User: '{1}'.", Url, User);
        }
    }
}
