using System.Windows.Media.Media3D;
using VelnoLin.Tools.Extensions.Events.EventBase;

namespace Evvovik.Business.MediaCompare
{
    /// <summary>
    /// Carries the region-of-interest position captured when view synchronisation starts.
    /// </summary>
    internal class FocusPointRoiPosOnSyncStart
    {
        public Point3D RoiPos { get; set; }
    }
}
