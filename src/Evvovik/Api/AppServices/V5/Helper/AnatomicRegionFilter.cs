/*
 * Extension filters that keep only strings ToothString.IsValid accepts. Null input returns null,
 * not an empty sequence. Arrays bind to the more specific string[] overload.
 */
using VelnoLin.Tools.Types;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.AppServices.V5.Helper
{
    internal static class AnatomicRegionFilter
    {
        internal static IEnumerable<string> FilterAnatomicRegions(this IEnumerable<string> array)
        {
            return array?.Where(ToothString.IsValid);
        }

        internal static IEnumerable<string> FilterAnatomicRegions(this string[] array)
        {
            return array?.Where(ToothString.IsValid);
        }
    }
}
