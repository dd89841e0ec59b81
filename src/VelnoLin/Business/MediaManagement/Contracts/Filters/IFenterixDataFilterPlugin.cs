/*
 * Plugin contract that turns an internal raster image model into a filtered image source.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public interface IFenterixDataFilterPlugin
    {
        IFilteredRasterImageSource BuildFilterableImageSource(IRasterImageModelInternal model);
    }
}
