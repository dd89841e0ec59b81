using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.License.Contracts
{
    /// <summary>
    /// Holder class only; the event type is nested so it is referenced as
    /// LicenseEvents.CheckLicenseEvent.
    /// </summary>
    public class LicenseEvents
    {
        /// <summary>
        /// Published whenever a license is checked
        /// </summary>
        public class CheckLicenseEvent : FenterixEvent<string>
        {
        }
    }
}
