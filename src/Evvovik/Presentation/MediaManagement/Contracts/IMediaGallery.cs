using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    /// <summary>
    /// Contract of the media gallery, a dockable view of the patient's media, as the business module creates it.
    /// </summary>
    public interface IMediaGallery : IView<IMediaGalleryViewModel>
    {
    }
}
