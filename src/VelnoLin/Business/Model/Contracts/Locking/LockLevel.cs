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
    }
}
