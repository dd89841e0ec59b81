/*
 * Adapter over an IVolumeModel that adds three integer gray-value figures and, being IDisposable,
 * needs disposing by its owner.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System;

namespace VelnoLin.Presentation.Model.Contracts.IDataTypes
{
    public interface IVolumeModelAdapter : IDataAdapter<IVolumeModel>, IDisposable
    {
        int VolumeBoneReference { get; }
        int VolumeDefaultBoneValue { get; }
        int VolumeMaxGrayValue { get; }
    }
}
