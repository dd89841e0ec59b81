namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Specified the state of a media model.
    /// </summary>
    public enum MediaBaseModelStatus
    {
        /// <summary>
        /// Initial state.
        /// </summary>
        Initial,
        /// <summary>
        /// Attached state.
        /// </summary>
        Attached,
        /// <summary>
        /// Open state.
        /// </summary>
        Open,
        /// <summary>
        /// Loading state.
        /// </summary>
        Loading,
        /// <summary>
        /// Saving state.
        /// </summary>
        Saving,
        /// <summary>
        /// Error state.
        /// </summary>
        Error
    }
}
