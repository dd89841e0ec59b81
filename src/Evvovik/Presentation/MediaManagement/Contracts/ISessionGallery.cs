using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    /// <summary>
    /// Contract of the session gallery, a dockable view of the patient's saved sessions, as the business module creates it.
    /// </summary>
    public interface ISessionGallery : IView<ISessionGalleryViewModel>
    {
    }
}
