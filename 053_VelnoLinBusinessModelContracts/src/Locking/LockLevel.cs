namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// The lock level describes what kind of lock to hold onto.
    /// </summary>
    public enum LockLevel
    {
        /// <summary>
        /// No lock, this is entering and leaving the lock at once.
        /// </summary>
        None,

        /// <summary>
        /// Opens the way for reading the guid.
        /// </summary>
        Read,

        /// <summary>
        /// Opens the way for writing (and reading) the guid.
        /// </summary>
        Write,

        /// <summary>
        /// Opens the way for "special" writes and reads of the guid, e.g. when handling locks themselves.
        /// </summary>
        Exclusive,

        /// <summary>
        /// The names under which the media manager and the media session persistence ask for the levels above:
        /// a patient's media are changed under a write lock of the patient, a session is read under a shared,
        /// written under a regular and repaired under a system lock.
        /// </summary>
        Patient = Write,
        Regular = Write,
        Shared = Read,
        System = Exclusive,
    }
}
