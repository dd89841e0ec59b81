namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>
    /// The kind of check NetValidatePasswordPolicy performs (lmaccess.h).
    /// </summary>
    public enum NET_VALIDATE_PASSWORD_TYPE
    {
        NetValidateAuthentication = 1,
        NetValidatePasswordChange,
        NetValidatePasswordReset
    }
}
