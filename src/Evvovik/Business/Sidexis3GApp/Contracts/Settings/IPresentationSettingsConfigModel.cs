using Evvovik.Sidexis.Business.Common.Configuration;

namespace Evvovik.Business.Sidexis3GApp.Contracts.Settings
{
    /// <summary>
    /// merges Presentation Settings configurations
    /// (add future configurations here)
    /// </summary>
    public interface IPresentationSettingsConfigModel
    {
        /// <summary>
        /// Both readable and writable, so callers can change the ceph projection at runtime.
        /// </summary>
        CephProjectionType CephProjectionType { set; get; }
    }
}
