namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// A volume shown together with the mesh (and texture) of a surface; both come from their own
    /// containers, the surface itself is not part of it.
    /// </summary>
    public interface IVolumeWithSurfaceContainer : IVolumeContainer, ISurfaceContainer
    {
    }
}
