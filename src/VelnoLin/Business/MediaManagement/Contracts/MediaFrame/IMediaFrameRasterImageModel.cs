/*
 * Frame contract for raster images: adds rotation and mirroring, a rotated image source, a data
 * filter, a writable effective lookup table and the frame's rotation value.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    public interface IMediaFrameRasterImageModel : IMediaFrameModel, IRotatable, IMirrorable
    {
        IRotatedRasterImageSource ImageSource { get; }

        IFenterixDataFilter DataFilter { get; }

        ushort[] EffectiveLUT { get; set; }

        double FrameRotation { get; }
    }
}
