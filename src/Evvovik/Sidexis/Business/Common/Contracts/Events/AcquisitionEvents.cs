using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    /// <summary>
    /// Used for events related to the acquisition
    /// </summary>
    public class AcquisitionEvents
    {
        /// <summary>
        /// Event suppressed if available DirectDental devices have been detected during the acquisition.
        /// Listener will not be hold anymore, so AllowContentHolding NOT needed!
        /// </summary>
        public class DirectDentalDevicesAvailableEvent : FenterixEvent<object>
        {

        }
        /// <summary>
        /// Event emitted to integrate the available DirectDental devices to the UI
        /// </summary>
        public class DirectDentalIntegrateAvailableDevicesEvent : FenterixEvent<object>
        {

        }
    }
}
