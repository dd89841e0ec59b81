namespace VelnoLin.Shell.Layout
{
    using System;
    using Microsoft.Practices.Prism.Regions;
    using VelnoLin.Tools.Extensions.Container.Contracts;

    /// <summary>
    /// Lets bootstrapper configurations register their region adapters with Prism's region adapter mappings.
    /// </summary>
    public class PrismRegionAdapterMappingsAdapter : IFenterixRegionAdapterMappings
    {
        public PrismRegionAdapterMappingsAdapter(RegionAdapterMappings regionAdapterMappings)
        {
            RegionAdapterMappings = regionAdapterMappings ?? throw new ArgumentNullException(nameof(regionAdapterMappings));
        }

        /// <summary>
        /// The wrapped mappings, handed back to Prism once the configurations have added to them.
        /// </summary>
        public RegionAdapterMappings RegionAdapterMappings { get; }

        public void RegisterMapping(Type controlType, IFenterixRegionAdapter regionAdapter)
        {
            RegionAdapterMappings.RegisterMapping(controlType, ((PrismRegionAdapter)regionAdapter).RegionAdapter);
        }
    }

    /// <summary>
    /// A Prism region adapter seen as an <see cref="IFenterixRegionAdapter"/>.
    /// </summary>
    public class PrismRegionAdapter : IFenterixRegionAdapter
    {
        public PrismRegionAdapter(IRegionAdapter regionAdapter)
        {
            RegionAdapter = regionAdapter ?? throw new ArgumentNullException(nameof(regionAdapter));
        }

        public IRegionAdapter RegionAdapter { get; }
    }

    /// <summary>
    /// Hands a Prism region adapter to <see cref="IFenterixRegionAdapterMappings.RegisterMapping"/>.
    /// </summary>
    public static class RegionAdapterExtensions
    {
        public static IFenterixRegionAdapter ToRegionAdapter(this IRegionAdapter regionAdapter) => new PrismRegionAdapter(regionAdapter);
    }
}
