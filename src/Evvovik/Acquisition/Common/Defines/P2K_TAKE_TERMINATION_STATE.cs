namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Enumerates the possible termination states of an image take
    /// </summary>
    public enum P2K_TAKE_TERMINATION_STATE : long
    {
        /// <summary>
        /// OK is 0, so a default value reads as a successful take.
        /// </summary>
        P2K_TERMINATION_OK = 0,
        P2K_TERMINATION_USER_BREAK = 1,
        P2K_TERMINATION_ERROR = 2,

        // KEEP THIS AS THE LAST ENTRY !
        P2K_TERMINATION_STATE_LAST = 3,
    }
}
