namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// The level of a read-write lock. Another client's Exclusive lock blocks every request, another
    /// client's Write lock blocks Write and Exclusive requests, and another client's Read lock blocks
    /// only Exclusive requests.
    /// </summary>
    public enum LockLevel
    {
        None,

        Read,

        Write,

        Exclusive
    }
}
