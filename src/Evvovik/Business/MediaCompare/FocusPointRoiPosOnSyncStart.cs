/*
 * Holds one settable Point3D region-of-interest position.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Business.MediaCompare
{
    internal class FocusPointRoiPosOnSyncStart
    {
        public Point3D RoiPos { get; set; }
    }
}
