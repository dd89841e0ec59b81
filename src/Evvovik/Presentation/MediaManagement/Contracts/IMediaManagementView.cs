using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    /// <summary>
    /// Contract of the media management view (the media selection step), as the business module creates it.
    /// </summary>
    public interface IMediaManagementView : IView<IMediaManagementViewModel>
    {
    }
}
