using System.Linq;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    /// <summary>
    /// bridge for interacting with helper class <see cref="AnatomicRegionsHelper"/>
    /// </summary>
    public static class ClassicRegions
    {
        /// <summary>
        /// Validates, deserializes and wraps the input strings into an instance of <see cref="ClassicRegionCollection"/>. 
        /// </summary>
        /// <param name="regionsCsv">input strings</param>
        /// <returns>the instance of ClassicRegionCollection</returns>
        public static ClassicRegionCollection SafeDeserialize(string regionsCsv)
        {
            // Converts an invalid string to an empty instance of <see cref="ClassicRegionCollection"/> to prevent null exceptions.
            if (string.IsNullOrWhiteSpace(regionsCsv))
                return new ClassicRegionCollection();
            
            // Regions whose logical name cannot be cast to a classic region are dropped silently
            // rather than throwing. The result can therefore be empty even when the input is not
            // blank.
            return ClassicRegionCollection.Build(
                AnatomicRegionsHelper.GetTeethStrings(regionsCsv)
                    .Select(s => AnatomicRegion.CreateFromString(s, true))
                    .Where(a => AnatomicRegion.CanCastEnumToClassicRegion(a.LogicalName))
                    .Select(a => AnatomicRegion.EnumToClassicRegion(a.LogicalName)));
        }
    }
}
