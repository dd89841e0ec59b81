/*
 * Holds the fixed GUIDs that identify the eraser plugin and its single data category.
 */
using System;

namespace Evvovik.SidexisXGIntegration.RawDataEraser
{    
    internal static class EraserGuids
    {
        internal static Guid Eraser = Guid.Parse("{D9FA01A1-57C4-4E53-AE32-D3AF5E7348AE}");
        internal static Guid EraserCategory = Guid.Parse("{350050E1-E337-4718-AC52-FAE77CCEEB9B}");
    }
}
