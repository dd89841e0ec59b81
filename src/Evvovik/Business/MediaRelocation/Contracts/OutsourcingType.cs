namespace Evvovik.Business.MediaRelocation.Contracts
{
    /// <summary>
    /// Where outsourced media were moved to: a folder, or a removable volume ("sdx..." volume names).
    /// </summary>
    public enum OutsourcingType
    {
        Local,
        Stick
    }
}
