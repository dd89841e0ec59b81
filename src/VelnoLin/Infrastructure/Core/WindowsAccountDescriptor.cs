using System.Security.Principal;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Descriptor type for natively referencing a target windows account.
    /// </summary>
    public class WindowsAccountDescriptor
    {
        readonly string _AccountName;
        readonly SecurityIdentifier _SecurityIdentifier;
        /// <summary>
        /// AccountType decides which of the other fields carries meaning; the rest hold placeholder
        /// values.
        /// </summary>
        readonly WindowsAccountType _AccountType;
        readonly WellKnownSidType _WellKnownSidType;

        #region Constructors.

        /// <summary>
        /// Constructor for well known account types. See http://www.microsoft.com/downloads/en/details.aspx?FamilyID=c15b8e79-a15d-4657-ab19-ac5db76c6151 for more details.
        /// </summary>
        /// <param name="wellKnownSidType"></param>
        public WindowsAccountDescriptor(WellKnownSidType wellKnownSidType)
        {
            // A well-known account has no name, so AccountName is empty rather than null.
            _AccountName = string.Empty;
            _AccountType = WindowsAccountType.WellKnownSidType;
            _WellKnownSidType = wellKnownSidType;
        }

        /// <summary>
        /// Constructor for account names in the format "domain\\accountName".
        /// </summary>
        /// <param name="accountName"></param>
        public WindowsAccountDescriptor(string accountName)
        {
            // NullSid stands in for no well-known type here; check AccountType before reading
            // WellKnownSidType.
            _WellKnownSidType = WellKnownSidType.NullSid;
            _AccountType = WindowsAccountType.AccountName;
            // Stored as given, without parsing or checking the domain\\accountName form.
            _AccountName = accountName;
        }

        public WindowsAccountDescriptor(SecurityIdentifier securityIdentifier)
        {
            _AccountName = string.Empty;
            _WellKnownSidType = WellKnownSidType.NullSid;
            _AccountType = WindowsAccountType.SecurityIdentifier;
            _SecurityIdentifier = securityIdentifier;
        }

        #endregion

        /// <summary>
        /// Returns the name of the account in the <see cref="WindowsAccountType.AccountName"/> case.
        /// </summary>
        public string AccountName
        {
            get { return _AccountName; }
        }

        /// <summary>
        /// Returns the instance of <see cref="SecurityIdentifier"/> corresponding to the target <see cref="WindowsAccountType.SecurityIdentifier"/>.
        /// </summary>
        public SecurityIdentifier SecurityIdentifier
        {
            get { return _SecurityIdentifier; }
        }

        /// <summary>
        /// Returns the type of the properties contained in this instance.
        /// </summary>
        public WindowsAccountType AccountType
        {
            get { return _AccountType; }
        }

        /// <summary>
        /// Returns the value of <see cref="WellKnownSidType"/> when <see cref="AccountType"/> is <see cref="WindowsAccountType.WellKnownSidType"/>.
        /// </summary>
        public WellKnownSidType WellKnownSidType
        {
            get { return _WellKnownSidType; }
        }

        /// <summary>
        /// User readable instance representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each case prints only the field its account type uses; an AccountType outside these
            // cases yields "Invalid content."
            switch(AccountType)
            {
                case WindowsAccountType.WellKnownSidType:
                    return $"WellKnownSidType: '{WellKnownSidType}'";
                case WindowsAccountType.AccountName:
                    // String concatenation turns a null AccountName into empty text, so a null
                    // name prints as ''.
                    return "AccountNameType: '" + AccountName + "'";
                case WindowsAccountType.SecurityIdentifier:
                    return $"SecurityIdentifierType: '{SecurityIdentifier}'";
                default:
                    return "Invalid content.";
            }
        }
    }
}
