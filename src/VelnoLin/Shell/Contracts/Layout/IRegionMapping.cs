using System.Windows;
using Microsoft.Practices.Prism.Regions;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Names the region manager and region that a content control belongs to.
    /// </summary>
    public interface IRegionMapping
    {
        /// <summary>
        /// Name of the RegionManager which the contentControl and region are in.
        /// </summary>
        string RegionManagerName { get; set; }

        /// <summary>
        /// Name of the region
        /// </summary>
        string RegionName { get; set; }
    }
}
