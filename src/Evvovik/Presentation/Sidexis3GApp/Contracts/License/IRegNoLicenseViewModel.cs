using System;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.License
{
    /// <summary>
    /// Contract of the view model of the registration number licence view, as the view uses it.
    /// </summary>
    public interface IRegNoLicenseViewModel
    {
        /// <summary>
        /// Raised when the view is done: a registration number that passes was stored, or the user put the
        /// registration off.
        /// </summary>
        event EventHandler Closed;
    }
}
