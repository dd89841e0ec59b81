using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// The frames of one examination 3D layout; every layout has a 3D view and an axial slice.
    /// </summary>
    public interface IImaging3DLayout : IDisposable
    {
        Imaging3DLayoutModus Modus { get; }

        double MinWidth { get; }

        double MinHeight { get; }

        /// <summary>
        /// The frames in the layout's order; null entries until the frames are created.
        /// </summary>
        IEnumerable<IMediaFrameModel> MediaFrames { get; }

        IMediaFrameVol3DModel Perspective3DVolume { get; }

        IMediaFrameVolSliceProjection AxialSliceVolume { get; }
    }
}
