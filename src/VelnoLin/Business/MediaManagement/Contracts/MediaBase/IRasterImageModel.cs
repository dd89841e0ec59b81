/*
 * Raster image media with rotation, mirroring and automatic correction, plus a default filtered
 * image source. Pixel data arrives through Import or Load, and each takes a header and an
 * acquisition info source. Import also accepts a nullable isImport flag that defaults to null.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System.Windows.Media.Imaging;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IRasterImageModel : IMediaBaseModel
    {
        double Rotation { get; set; }
        AxisAligned2DMirroring Mirroring { get; set; }
        AutoCorrModel AutoCorrection { get; }
        IFilteredRasterImageSource GetDefaultSourceInstance();

        void Import(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfo, bool? isImport = null);

        void Load(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfo);
    }
}
