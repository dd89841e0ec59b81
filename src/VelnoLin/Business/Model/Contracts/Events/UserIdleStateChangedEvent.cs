using VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Is sent when the station's user idle state has changed.
    /// </summary>
    public class UserIdleStateChangedEvent : FenterixEvent<UserIdleStateChangedEventArgs>
    {
    }

    /// <summary>
    /// Provides information about changes of the user idle state.
    /// </summary>
    public class UserIdleStateChangedEventArgs
    {
        /// <summary>
        /// Gets the new detection state.
        /// </summary>
        public UserIdleDetectionState NewDetectionState { get; }

        /// <summary>
        /// Gets the old detection state.
        /// </summary>
        public UserIdleDetectionState OldDetectionState { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserIdleStateChangedEventArgs"/> class.
        /// </summary>
        /// <param name="newDetectionState">The new detection state.</param>
        /// <param name="oldDetectionState">The old detection state.</param>
        public UserIdleStateChangedEventArgs(UserIdleDetectionState newDetectionState, UserIdleDetectionState oldDetectionState)
        {
            // Both the new and old state are carried so handlers can react to a specific
            // transition.
            NewDetectionState = newDetectionState;
            OldDetectionState = oldDetectionState;
        }
    }
}
