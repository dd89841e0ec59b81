namespace VelnoLin.Shell.Layout
{
    using VelnoLin.Shell.Contracts.Layout;

    /// <summary>
    /// RegionMapping Class: names the region manager and region that a content control belongs to.
    /// </summary>
    public class RegionMapping : IRegionMapping
    {
        public string RegionManagerName { get; set; }

        public string RegionName { get; set; }
    }
}
