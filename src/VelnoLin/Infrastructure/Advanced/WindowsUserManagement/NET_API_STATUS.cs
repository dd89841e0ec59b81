using System.ComponentModel;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>
    /// Status codes of the Netapi32 functions (lmerr.h) that the password policy calls return;
    /// the description is the reason put into <see cref="PasswordPolicyException"/> messages.
    /// </summary>
    public enum NET_API_STATUS : uint
    {
        [Description("The operation completed successfully.")]
        NERR_Success = 0,
        [Description("Access is denied.")]
        ERROR_ACCESS_DENIED = 5,
        [Description("Not enough memory is available to complete the operation.")]
        ERROR_NOT_ENOUGH_MEMORY = 8,
        [Description("A parameter is incorrect.")]
        ERROR_INVALID_PARAMETER = 87,
        [Description("The password is invalid.")]
        NERR_BadPassword = 2203,
        [Description("The password has expired.")]
        NERR_PasswordExpired = 2242,
        [Description("The password cannot be changed.")]
        NERR_PasswordCantChange = 2243,
        [Description("The password was used before and is still in the password history.")]
        NERR_PasswordHistConflict = 2244,
        [Description("The password is shorter than the minimum password length.")]
        NERR_PasswordTooShort = 2245,
        [Description("The password was changed too recently.")]
        NERR_PasswordTooRecent = 2246,
        [Description("The password must be changed.")]
        NERR_PasswordMustChange = 2701,
        [Description("The account is locked out.")]
        NERR_AccountLockedOut = 2702,
        [Description("The password is longer than the maximum password length.")]
        NERR_PasswordTooLong = 2703,
        [Description("The password does not meet the complexity requirements.")]
        NERR_PasswordNotComplexEnough = 2704,
        [Description("The password does not meet the requirements of the password filter.")]
        NERR_PasswordFilterError = 2705
    }
}
