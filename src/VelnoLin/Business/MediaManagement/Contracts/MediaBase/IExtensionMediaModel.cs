namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Media of an extension that this program does not handle itself; it is kept, attached to
    /// its parent and exported, but not shown.
    /// </summary>
    public interface IExtensionMediaModel : IMediaBaseModel
    {
    }
}
