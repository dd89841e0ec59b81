using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.TextRendering;

namespace VelnoLin.Business.MediaManagement.Rendering
{
    public class LRMarkerProcessor
    {
        #region Properties and fields

        public IFenterixRasterImage RasterImage { get; private set; }
        public bool HasLRMarkers { get; private set; }
        public bool HasBurnedInLRMarkers { get; private set; }

        #endregion

        #region Methods and static methods

        private static int MapToPixelCoords(double value, double oldMax, double newMax)
        {
            // Maps a value in the range -oldMax..oldMax to 0..newMax, with zero at the centre. For
            // example, value 0.5, oldMax 1 and newMax 200 give 150. The cast truncates toward
            // zero, so the result is not rounded.
            return (int)(0.5 * newMax * (1 + value / oldMax));
        }

        #endregion
    }
}
