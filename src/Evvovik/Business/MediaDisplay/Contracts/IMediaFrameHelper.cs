using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// Hands out the frame models of the kinds the light desk shows, each resolved once from the container.
    /// </summary>
    public interface IMediaFrameHelper
    {
        IMediaFrameRasterImageModel MediaFrame2DRasterImageModel { get; }

        IMediaFrameVol3DModel MediaFrame3DModel { get; }

        IMediaFrameVolSliceModel MediaFrame3DSliceModel { get; }
    }
}
