namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView
{
    /// <summary>
    /// Specifies constants that define which modifier keys are pressed 
    /// </summary>
    public enum KeyModifiers : int
    {
        /// <summary>
        /// These are bit values, so Ctrl and Shift together make 3.
        /// </summary>
        None = 0x0,
        Ctrl = 0x1,
        Shift = 0x2,
    }
}
