using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Filter that changes image data rather than only the display.
    /// </summary>
    public interface IFenterixDataFilter : IFenterixFilter
    {
        /// <summary>
        /// A filter either supports externally settable parameters or not, configuring itself on construction.
        /// The media management should avoid tracking data manipulation via external parameters as such a data filter behaves immutably.
        /// </summary>
        bool CanConfigureExternally { get; }

        /// <summary>
        /// Only meaningful when CanConfigureExternally is true.
        /// </summary>
        void ConfigureExternally();
    }
}
