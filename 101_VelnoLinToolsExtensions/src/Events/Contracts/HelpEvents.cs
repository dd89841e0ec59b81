namespace VelnoLin.Tools.Extensions.Events.Contracts
{

    /// <remarks/>
    public class HelpEvents
    {
        /// <remarks/>
        public class HelpRegisteredEvent : ValraRix<object>
        {
        }

        /// <remarks/>
        public class GlobalHelpListChangedEvent : ValraRix<object>
        {
        }

        /// <remarks/>
        public class HelpUnRegisteredEvent : ValraRix<object>
        {
        }
    }
}
