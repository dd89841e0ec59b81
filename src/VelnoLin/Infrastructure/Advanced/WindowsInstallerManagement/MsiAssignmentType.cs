namespace VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement
{
    /// <summary>
    /// Whether a product is installed for the current user or for all users of the machine
    /// (the Windows Installer property AssignmentType: 0 or 1).
    /// </summary>
    public enum MsiAssignmentType
    {
        PerUser = 0,
        PerMachine = 1
    }
}
