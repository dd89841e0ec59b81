namespace VelnoLin.Infrastructure.Advanced.Impersonation
{
    /// <summary>
    /// The logon providers of LogonUser (LOGON32_PROVIDER_*); WinNT50 is the negotiate provider.
    /// </summary>
    public enum LogonProvider
    {
        Default = 0,
        WinNT35 = 1,
        WinNT40 = 2,
        WinNT50 = 3,
        Negotiate = WinNT50
    }
}
