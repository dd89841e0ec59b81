using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.Contracts
{
    /// <summary>
    /// A clone goes through CloneAnatomicRegion, so callers get a copy typed as the interface.
    /// </summary>
    public interface IAnatomicRegion
    {
        /// <summary>
        /// The logical name
        /// </summary>
        AnatomicRegionName LogicalName { get; }

        /// <summary>
        /// Tooth number which is shown to the user
        /// </summary>
        string LocalizedToothNumber { get; }

        /// <summary>
        /// Returns a clone of the <see cref="IAnatomicRegion"/> instance
        /// </summary>
        /// <returns></returns>
        IAnatomicRegion CloneAnatomicRegion();
    }
}
