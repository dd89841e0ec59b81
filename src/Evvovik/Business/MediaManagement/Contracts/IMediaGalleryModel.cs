namespace Evvovik.Business.MediaManagement.Contracts
{
    /// <summary>
    /// The media gallery: the catalog of the patient's media shown in a dockable view. IsFocusWithin tells whether
    /// the gallery holds the keyboard focus; displaying media moves the focus away.
    /// </summary>
    public interface IMediaGalleryModel : IMediaCatalogModelBase
    {
        bool IsFocusWithin { get; set; }
    }
}
