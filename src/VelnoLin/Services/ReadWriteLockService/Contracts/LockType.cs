namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// The kind of object a lock is taken for; it travels with the lock and does not change the rules.
    /// </summary>
    public enum LockType
    {
        None,
        Media = 2,
        Session,
        Patient,
        Finding,
        ExposureEditor
    }
}
