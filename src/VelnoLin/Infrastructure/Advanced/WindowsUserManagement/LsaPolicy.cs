using System.ComponentModel;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>
    /// Account rights of the local security policy; the description is the Windows name of the
    /// right, which <see cref="LsaWrapper"/> grants for the member's name.
    /// </summary>
    public enum LsaPolicy
    {
        [Description("SeNetworkLogonRight")]
        SE_NETWORK_LOGON,
        [Description("SeServiceLogonRight")]
        SE_SERVICE_LOGON,
        [Description("SeBatchLogonRight")]
        SE_BATCH_LOGON,
        [Description("SeInteractiveLogonRight")]
        SE_INTERACTIVE_LOGON
    }
}
