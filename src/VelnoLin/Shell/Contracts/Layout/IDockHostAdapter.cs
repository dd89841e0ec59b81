using Microsoft.Practices.Prism.Regions;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// The region adapter that creates the regions of dock hosts; registered once so that the region adapter
    /// mappings and the callers share it.
    /// </summary>
    public interface IDockHostAdapter : IRegionAdapter
    {
    }
}
