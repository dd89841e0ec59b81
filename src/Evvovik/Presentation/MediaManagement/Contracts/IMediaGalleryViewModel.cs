/*
 * Specializes the catalog view model contract for the gallery model and adds a command that starts
 * media import.
 */
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.MediaManagement.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    public interface IMediaGalleryViewModel : IMediaCatalogViewModelBase<IMediaGalleryModel>
    {
        IFenterixUICommand MediaImportCommand { get; }
    }
}
