namespace VelnoLin.Tools.EventArguments
{
    /// <summary>
    /// Provides parent details about the value that was changed.
    /// </summary>
    /// <typeparam name="TParent"></typeparam>
    /// <typeparam name="TChild"></typeparam>
    public class FenterixParentedValueChangedEventArgs<TParent, TChild> : FenterixValueChangedEventArgs<TChild>
    {
        /// <summary>
        /// Creates a new event arg for an object changing.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public FenterixParentedValueChangedEventArgs(TParent parent, TChild oldValue, TChild newValue)
            : base(oldValue, newValue)
        {
            // Parent is set only here; the private setter keeps handlers from reassigning it after
            // the event is raised.
            Parent = parent;
        }

        /// <summary>
        /// The parent that was responsible for the change.
        /// </summary>
        public TParent Parent { get; private set; }
    }
}
