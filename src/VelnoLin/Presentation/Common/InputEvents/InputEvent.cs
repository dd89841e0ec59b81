namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>
    /// Intput event
    /// </summary>
    public abstract class InputEvent
    {
        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        ///
        /// <value>
        /// The timestamp.
        /// </value>
        public int TimeStamp
        {
            get;
            set;
        }

        /// <summary>This function compares two objects for equality and returns an indication of relative values.</summary>
        ///
        /// <param name="x">An InputEvents.InputEvent to process.</param>
        /// <param name="y">An InputEvents.InputEvent to process.</param>
        ///
        /// <returns>A result for comparing two objects for equality and returns an indication of relative values.</returns>
        public static int Compare(InputEvent x, InputEvent y)
        {
            // Orders by timestamp with null sorting first. The subtraction can overflow when
            // timestamps are far apart, for example int.MaxValue minus -1 wraps to a negative
            // result.
            return x == null ? y == null ? 0 : -1 : y == null ? 1 : x.TimeStamp - y.TimeStamp;
        }
    }
}
