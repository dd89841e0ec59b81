using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.TextRendering;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The side markers of the raster image of its frame: "R" at the left edge and "L" at the right edge (anchors in
    /// -1..1 of the unrotated image), swapped when the image is mirrored left to right.
    /// </summary>
    public class OrientationAnnotationModel : RasterImageFollowingAnnotationModel, IOrientationAnnotationModel
    {
        private double _visualElementScale = 1.0;

        [MapperInitialization]
        private static void InitializeMapper()
        {
            var mapBuilder = Mapper.DefineMap<OrientationAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.OrientationAnnotationModel", true);
            mapBuilder.Prop(_ => _.VisualElementScale);
        }

        public double VisualElementScale
        {
            get => _visualElementScale;
            set => CompareSetRaiseProperty(ref _visualElementScale, value, () => VisualElementScale);
        }

        public IEnumerable<TextAnnotationItem> DataItems => RasterImage == null ? new TextAnnotationItem[0] : GetSideMarkers(RasterImage.Mirroring);

        /// <summary>The markers are drawn over the image, not part of its pixels.</summary>
        public bool IsBurnedIn => false;

        public double Rotation => RasterImage?.Rotation ?? 0.0;

        /// <summary>The two side markers of an image with the given mirroring.</summary>
        public static TextAnnotationItem[] GetSideMarkers(AxisAligned2DMirroring mirroring)
        {
            bool swapped = (mirroring & AxisAligned2DMirroring.Vertical) == AxisAligned2DMirroring.Vertical;
            return new[]
            {
                new TextAnnotationItem(swapped ? "L" : "R", Alignment2D.CenterLeft, new Point(-1, 0)),
                new TextAnnotationItem(swapped ? "R" : "L", Alignment2D.CenterRight, new Point(1, 0))
            };
        }

        protected override void OnRasterImageChanged()
        {
            RaisePropertyChanged(nameof(DataItems));
            RaisePropertyChanged(nameof(Rotation));
        }
    }
}
