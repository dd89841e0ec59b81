namespace VelnoLin.Tools.Extensions.Events
{
    using Contracts;
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// This pairs an FENTERIX event with the Prism event that backs it, so both can be looked up
    /// together.
    /// </summary>
    internal struct EventPair
    {
        public FenterixEventBase FenterixEvent;
        public EventBase PrismEvent;
    }
}
