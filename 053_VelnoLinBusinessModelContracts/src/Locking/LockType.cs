namespace VelnoLin.Business.Model.Contracts.Locking
{
    public enum LockType
    {
        /// <summary>
        /// Zero is reserved as invalid, and Media starts at 2. The value 1 is unused, so take care
        /// when storing these numbers.
        /// </summary>
        None, // invalid
        Media = 2,
        Session,
        Patient,
        Finding,
        ExposureEditor,

        /// <summary>
        /// The names under which the media manager, its cache and the media session persistence name the types
        /// above: a medium's data change lock and the cache's read lock are media locks, a session's lock taken
        /// from another process is a session lock.
        /// </summary>
        DataChangeLock = Media,
        IfNotLocked = Media,
        ExternalAsync = Session,
        Normal = Session,
    }
}
