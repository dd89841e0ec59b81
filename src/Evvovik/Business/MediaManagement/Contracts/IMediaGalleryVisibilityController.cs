namespace Evvovik.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Shows and hides the media gallery's dockable view; resolved once when the module starts.
    /// </summary>
    public interface IMediaGalleryVisibilityController
    {
    }
}
