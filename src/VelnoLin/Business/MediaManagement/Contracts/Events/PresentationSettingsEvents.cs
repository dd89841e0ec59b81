using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    /// <summary>
    /// Grouping class for presentation settings events
    /// </summary>
    public class PresentationSettingsEvents
    {
        /// <summary>
        /// Event that is raised after the focus point line thickness has changed
        /// </summary>
        public class FocusPointLineThicknessChangedEvent : FenterixEvent<FocusPointLineThicknessChangedEventArgs>
        {
        }

        /// <summary>
        /// Event args for the focus point line thickness changed event
        /// </summary>
        public class FocusPointLineThicknessChangedEventArgs : FenterixValueChangedEventArgs<double>
        {
            /// <summary>
            /// Ctor
            /// </summary>
            public FocusPointLineThicknessChangedEventArgs(double oldValue, double newValue) : base(oldValue, newValue)
            {
            }
        }
    }
}
