namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A panorama medium of the ODT kind: when it is hidden, its whole tree is hidden, not only the panorama.
    /// </summary>
    public interface IOdtModel : IMediaBaseModel
    {
    }
}
