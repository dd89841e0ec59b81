/*
 * Supplies a raster image for a parent model and raises an event when that image changes.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IRasterImageSource
    {
        event Action RasterImageChanged;

        IFenterixRasterImage RasterImage { get; }
        IRasterImageModel ParentModel { get; }
    }
}
