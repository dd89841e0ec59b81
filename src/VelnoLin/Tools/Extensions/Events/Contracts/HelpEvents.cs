namespace VelnoLin.Tools.Extensions.Events.Contracts
{

    /// <remarks/>
    public class HelpEvents
    {
        /// <remarks/>
        public class HelpRegisteredEvent : FenterixEvent<object>
        {
        }

        /// <remarks/>
        public class GlobalHelpListChangedEvent : FenterixEvent<object>
        {
        }

        /// <remarks/>
        public class HelpUnRegisteredEvent : FenterixEvent<object>
        {
        }
    }
}
