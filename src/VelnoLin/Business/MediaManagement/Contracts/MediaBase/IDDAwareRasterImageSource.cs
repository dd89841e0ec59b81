/*
 * Raster image source that tracks linked media frames by GUID, takes frame references by model or
 * by GUID, and is notified once a frame is initialized.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IDDAwareRasterImageSource
    {
        IReadOnlyList<Guid> LinkedFrames { get; }

        void SetFrameReference(IMediaFrameRasterImageModel mediaFrame);
        void SetFrameReference(Guid guid);
        void OnMediaFrameInitialized();
        void ReevaluateImageSourceHack();
    }
}
