namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Represents the still image state
    /// </summary>
    public enum LayoutState
    {
        /// <summary>
        /// Completed is the first member and so the default value zero, meaning a layout that was
        /// never requested reads as completed rather than pending.
        /// </summary>
        Completed,
        /// <summary>
        /// A layout request is placed just before an image is begins loading
        /// </summary>
        Requested,
        /// <summary>
        /// The layout is actively being loaded
        /// </summary>
        InProgress,
        /// <summary>
        /// If the layout needs to get reloaded while loading is in progress: It is blocked and requested again if loading is finished
        /// </summary>
        InProgressAndRequestedAgain,
    }
}
