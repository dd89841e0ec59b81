/*
 * Immutable pair of a URL string and the Windows security identifier it belongs to. Both values
 * are set once in the constructor and exposed through get-only properties.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;

namespace VelnoLin.Business.Provisioning
{
    public class UrlReservationInfo
    {
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "system.Uri", Justification = "These types are what is being wrapped, let's not rename them.")]
        public UrlReservationInfo(string url, SecurityIdentifier user)
        {
            // No null or format checks are made; both values are stored exactly as passed.
            Url = url;
            User = user;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "System.Uri", Justification = "These types are what is being wrapped, let's not rename them.")]
        public string Url { get; }

        public SecurityIdentifier User { get; }
    }
}
