using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaAspects
{
    /// <summary>
    /// The image of a raster image frame: the filtered image of its media, mirrored and rotated as
    /// the media says (<see cref="IRasterImageModel.Mirroring"/>, <see cref="IRasterImageModel.Rotation"/>).
    /// </summary>
    public interface IRotatedRasterImageSource : IFilteredRasterImageSource, IDisposable
    {
        /// <summary>
        /// The source that is mirrored and rotated.
        /// </summary>
        IFilteredRasterImageSource GetOriginalImageSource();
    }
}
