using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Types;

namespace Evvovik.Api.AppServices.V3.Types.Helper
{
    /// <summary>
    /// Keeps the region strings that name a valid tooth; null stays null.
    /// </summary>
    public static class AnatomicRegionFilter
    {
        public static IEnumerable<string> FilterAnatomicRegions(this IEnumerable<string> array)
        {
            return array?.Where(ToothString.IsValid);
        }

        public static IEnumerable<string> FilterAnatomicRegions(this string[] array)
        {
            return array?.Where(ToothString.IsValid);
        }
    }
}
