/*
 * Holds a URL and the security identifier of the user it is reserved for. It also adds an
 * extension that checks both are present before the request is used.
 */
using System.Diagnostics;
using System.Security.Principal;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Both values come only from the constructor; the private setters leave them fixed afterwards.
    /// </summary>
    public class UrlReservationRequest : IActionRequest
    {
        public UrlReservationRequest(string url, SecurityIdentifier sid)
        {
            Url = url;
            User = sid;
        }

        public string Url { get; private set; }

        public SecurityIdentifier User { get; private set; }

        public string ToLogMessageInternal()
        {
            // The user is logged through the identifier's string form, not an account name.
            return string.Format("URL: '{0}'. User: '{1}'.", Url, User);
        }
    }

    /// <summary>
    /// Provides extensions for <see cref="UrlReservationRequest"/> class.
    /// </summary>
    public static class UrlReservationRequestExtensions
    {
        /// <summary>
        /// Asserts that the request names a URL and a user.
        /// </summary>
        [DebuggerStepThrough]
        public static void Assert(this UrlReservationRequest request)
        {
            // The request is checked first, so the property checks that follow cannot dereference
            // null.
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.Url, () => request.Url);
            Assertion.NotNull(request.User, () => request.User);
        }
    }
}
