using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The single left/right marker of the S4.1 acquisition record: its letter and where it sits on the image.
    /// </summary>
    public class OrientationMarkerS41
    {
        public string LRMark { get; set; }

        public Alignment2D LogicalPosition { get; set; }
    }
}
