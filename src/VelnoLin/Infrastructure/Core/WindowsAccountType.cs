/*
 * Lists three kinds of Windows account value: well-known SID type, name or SID.
 */
namespace VelnoLin.Infrastructure.Core
{
    public enum WindowsAccountType
    {
        WellKnownSidType,
        AccountName,
        SecurityIdentifier
    }
}
