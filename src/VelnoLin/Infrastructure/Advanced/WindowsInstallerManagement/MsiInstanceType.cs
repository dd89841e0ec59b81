namespace VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement
{
    /// <summary>
    /// Whether a product may be installed more than once (the Windows Installer property
    /// MSIINSTANCETYPE: empty or 0, or 1).
    /// </summary>
    public enum MsiInstanceType
    {
        Normal = 0,
        MultipleInstances = 1
    }
}
