/*
 * Internal raster model view that also exposes its default raster image.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IRasterImageModelInternal : IRasterImageModel
    {
        IFenterixRasterImage DefaultRasterImage { get; }
    }
}
