using System;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.TextRendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Rendering
{
    public class LRMarkerProcessor
    {
        #region Properties and fields

        public IFenterixRasterImage RasterImage { get; private set; }
        public bool HasLRMarkers { get; private set; }
        public bool HasBurnedInLRMarkers { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Blends the side markers into a copy of the (unrotated) image: "R" at the left edge and "L" at the right
        /// edge, swapped when the model is mirrored left to right. Media that carry no side markers (intraoral
        /// images, photos) keep the image as it is.
        /// </summary>
        public LRMarkerProcessor(IRasterImageModel rasterImageModel, IFenterixRasterImage rasterImage)
        {
            RasterImage = rasterImage;
            if (rasterImageModel == null || rasterImage == null || rasterImageModel.ShouldLRMarkerBeRemoved())
            {
                return;
            }

            var markers = OrientationAnnotationModel.GetSideMarkers(rasterImageModel.Mirroring);

            var header = rasterImage.Header;
            var compositor = new RasterImageCompositor(rasterImage);
            foreach (var marker in markers)
            {
                var text = new TextRenderer(marker, header.Format, header.PixelWidth, header.PixelHeight);
                int x = MapToPixelCoords(marker.Anchor.X, 1.0, header.PixelWidth);
                int y = MapToPixelCoords(marker.Anchor.Y, 1.0, header.PixelHeight) - text.Height / 2;
                if (marker.TextAlignment == Alignment2D.CenterRight)
                {
                    x -= text.Width;
                }

                x = Math.Max(0, Math.Min(x, header.PixelWidth - text.Width));
                y = Math.Max(0, Math.Min(y, header.PixelHeight - text.Height));
                compositor.Blend(new RasterImageCompositorData(text.Pixels, x, y, text.Width, text.Height));
            }

            RasterImage = compositor.CreateSnapshot();
            HasLRMarkers = true;
        }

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
