using System.Security.Principal;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Converts between security identifiers (SIDs) and Windows account names.
    /// </summary>
    public static class SecurityIdentifierConverter
    {
        /// <summary>
        /// The SID of a well-known account or group of this machine (e.g. Everyone, Administrators).
        /// </summary>
        public static SecurityIdentifier ConvertToSecurityIdentifier(WellKnownSidType wellKnownSidType)
        {
            return new SecurityIdentifier(wellKnownSidType, null);
        }

        /// <summary>
        /// The account of a SID, as access rules name it when read as NTAccount identities.
        /// </summary>
        public static NTAccount ConvertToAccount(SecurityIdentifier securityIdentifier)
        {
            return (NTAccount)securityIdentifier.Translate(typeof(NTAccount));
        }

        /// <summary>
        /// The account name ("DOMAIN\user") of a SID.
        /// </summary>
        public static string ConvertToAccountName(SecurityIdentifier securityIdentifier)
        {
            return ConvertToAccount(securityIdentifier).Value;
        }

        /// <summary>
        /// The account name ("DOMAIN\group") of a well-known account or group of this machine.
        /// </summary>
        public static string ConvertToAccountName(WellKnownSidType wellKnownSidType)
        {
            return ConvertToAccountName(ConvertToSecurityIdentifier(wellKnownSidType));
        }

        /// <summary>
        /// The SID of an account name ("DOMAIN\user" or "user").
        /// </summary>
        public static SecurityIdentifier ConvertAccountNameToSecurityIdentifier(string accountName)
        {
            return (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
        }
    }
}
