namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Surface media (e.g. a face scan); its meshes are the child nodes.
    /// </summary>
    public interface ISurfaceModel : IMediaBaseModel
    {
    }
}
