namespace Evvovik.Sidexis.Business.Common.Contracts
{
    /// <summary>
    /// These are process-wide startup switches. Writers take a shared lock, but readers do not, so
    /// a read concurrent with a write may see either value.
    /// </summary>
    public static class ApplicationMode
    {
        /// <summary>
        /// A single lock object serialises writes to all three flags.
        /// </summary>
        private static object locker = new object();
        private static bool _isSilent;
        private static bool _isInProvisioningMode;
        private static bool _doLaxGuardCheck;

        /// <summary>
        /// Should the application start silent, e.g. without enforcing the checking for expiration date or expected computer guid?
        /// </summary>
        public static bool IsSilent
        {
            get
            {
                // This is an unlocked read. Because bool reads are atomic it never returns a torn
                // value, only a possibly stale one.
                return _isSilent;
            }
            set
            {
                lock (locker)
                {
                    // The lock only orders writers against each other. It gives no compare-and-set
                    // across two flags.
                    _isSilent = value;
                }
            }
        }
        /// <summary>
        /// Set to true if you want to start silent after provisioning?
        /// </summary>
        public static bool IsInProvisioningMode
        {
            get
            {
                // Same pattern as IsSilent: the read is unlocked and the write is locked.
                return _isInProvisioningMode;
            }
            set
            {
                lock (locker)
                {
                    _isInProvisioningMode = value;
                }
            }
        }

        /// <summary>
        /// Should the startup license checks be executed in a lax matter, e.g. not as strict as usually?
        /// Mostly useful hen used in combination with IsSilent = True
        /// </summary>
        public static bool DoLaxGuardCheck
        {
            get
            {
                // Same pattern as IsSilent: the read is unlocked and the write is locked.
                return _doLaxGuardCheck;
            }
            set
            {
                lock (locker)
                {
                    _doLaxGuardCheck = value;
                }
            }
        }
    }
}
