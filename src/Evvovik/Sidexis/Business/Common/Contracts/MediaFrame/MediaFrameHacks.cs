using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// What a frame's copy (the frame factory's Copy) does not take over from its original, set afterwards where a copy
    /// is rendered in the original's place (clipboard, report, export).
    /// </summary>
    public static class MediaFrameHacks
    {
        /// <summary>
        /// The copy of a raster image frame gets the lookup table that the original's data filter applies, so that it
        /// renders the grey values the user sees. The frames of this version hold no references to other frames.
        /// </summary>
        public static void UpdateDataFilterParameterAndFrameReferencesHack(this IMediaFrameModel original, IMediaFrameModel copy)
        {
            if (original is IMediaFrameRasterImageModel originalRaster && copy is IMediaFrameRasterImageModel copyRaster)
            {
                copyRaster.EffectiveLUT = originalRaster.EffectiveLUT;
            }
        }
    }
}
