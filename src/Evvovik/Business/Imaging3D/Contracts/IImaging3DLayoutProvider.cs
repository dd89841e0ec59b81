using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Memory;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Builds the frames of one layout for a volume, or takes them back from a restored session.
    /// </summary>
    public interface IImaging3DLayoutProvider<out TImaging3DLayout> where TImaging3DLayout : IImaging3DLayout
    {
        TImaging3DLayout Layout { get; }

        IEnumerable<IMediaFrameModel> Create(IVolumeModel volume);

        bool CanCreate(IVolumeContainer volumeContainer);

        IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume);

        /// <summary>
        /// Takes the frames in the order of the layout's MediaFrames.
        /// </summary>
        void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels);
    }
}
