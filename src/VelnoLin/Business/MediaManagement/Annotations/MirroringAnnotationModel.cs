using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.IconRendering;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// Shows which way the raster image of its frame is mirrored, as seen after rotation: one icon an axis, in the
    /// bottom-left corner, the vertical one beside the horizontal one.
    /// </summary>
    public class MirroringAnnotationModel : RasterImageFollowingAnnotationModel, IMirroringAnnotationModel
    {
        private double _visualElementScale = 1.0;
        private bool _useHighContrastIcons = true;

        [MapperInitialization]
        private static void InitializeMapper()
        {
            var mapBuilder = Mapper.DefineMap<MirroringAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.MirroringAnnotationModel", true);
            mapBuilder.Prop(_ => _.VisualElementScale);
            mapBuilder.Prop(_ => _.UseHighContrastIcons);
        }

        public double VisualElementScale
        {
            get => _visualElementScale;
            set => CompareSetRaiseProperty(ref _visualElementScale, value, () => VisualElementScale);
        }

        public bool UseHighContrastIcons
        {
            get => _useHighContrastIcons;
            set => CompareSetRaiseProperty(ref _useHighContrastIcons, value, () => UseHighContrastIcons);
        }

        public AxisAligned2DMirroring Mirroring =>
            RasterImage == null ? AxisAligned2DMirroring.None : MirroringAndRotationDefinitions.CalculateVisibleMirroringIcons(RasterImage.Mirroring, RasterImage.Rotation);

        public IReadOnlyDictionary<AxisAligned2DMirroring, IconAnnotationItem> DataItems
        {
            get
            {
                var items = new Dictionary<AxisAligned2DMirroring, IconAnnotationItem>();
                var mirroring = Mirroring;
                if ((mirroring & AxisAligned2DMirroring.Horizontal) == AxisAligned2DMirroring.Horizontal)
                {
                    items.Add(AxisAligned2DMirroring.Horizontal, new IconAnnotationItem(MirroringAndRotationDefinitions.HorizontalMirroringIcon,
                        MirroringAndRotationDefinitions.HorizontalMonochromeMirroringIcon, Alignment2D.BottomLeft));
                }

                if ((mirroring & AxisAligned2DMirroring.Vertical) == AxisAligned2DMirroring.Vertical)
                {
                    items.Add(AxisAligned2DMirroring.Vertical, new IconAnnotationItem(MirroringAndRotationDefinitions.VerticalMirroringIcon,
                        MirroringAndRotationDefinitions.VerticalMonochromeMirroringIcon, Alignment2D.BottomLeft));
                }

                return items;
            }
        }

        protected override void OnRasterImageChanged()
        {
            RaisePropertyChanged(nameof(Mirroring));
            RaisePropertyChanged(nameof(DataItems));
        }
    }
}
