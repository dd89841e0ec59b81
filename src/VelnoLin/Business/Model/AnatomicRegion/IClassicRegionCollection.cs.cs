/*
 * Contract for an enumerable group of region strings that supports adding, removing, clearing and
 * serializing to one string.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    public interface IClassicRegionCollection : IEnumerable<string>
    {
        void AddRange(IEnumerable<string> classicRegions);
        bool Add(string classicRegion);
        bool Remove(string classicRegion);
        void Clear();
        string Serialize();
    }
}
