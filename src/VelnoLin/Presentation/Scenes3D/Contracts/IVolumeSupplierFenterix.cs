using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Presentation.Scenes3D.Contracts
{
    /// <summary>
    /// A volume supplier that reads its voxels from a volume model of this program.
    /// </summary>
    public interface IVolumeSupplierFenterix
    {
        /// <summary>
        /// The volume model the voxels come from.
        /// </summary>
        IVolumeModel VolumeModel { get; }
    }
}
