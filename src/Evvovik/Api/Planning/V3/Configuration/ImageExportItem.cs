using System;

namespace Evvovik.Api.Planning.V3.Configuration
{
    /// <summary>
    ///     A class representing an "item" to stitch on the image that should be exported.
    /// </summary>
    public sealed class ImageExportItem
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Constructor for a new export item of a given kind.
        /// </summary>
        /// <param name="relatedMedia">The guid of the media that is related to the image to export.</param>
        /// <param name="viewTitle">The view title of the image to export.</param>
        /// <param name="sceneTypeName">The scene type name of the image to export.</param>
        public ImageExportItem(Guid relatedMedia, string viewTitle, string sceneTypeName) : this(Guid.NewGuid(),relatedMedia,viewTitle,sceneTypeName)
        {
        }

        /// <summary>
        /// Nothing is validated, so titles and scene type names may be null, and an empty Guid is
        /// accepted as a view id.
        /// </summary>
        public ImageExportItem(Guid viewId, Guid relatedMedia, string viewTitle, string sceneTypeName)
        {
            ViewId = viewId;
            RelatedMedia = relatedMedia;
            ViewTitle = viewTitle;
            SceneTypeName = sceneTypeName;
        }

        #endregion Constructors and Destructors

        #region Properties

        /// <summary>
        /// The three-argument constructor fills this with a fresh Guid, so two items created that
        /// way never share a ViewId.
        /// </summary>
        public Guid ViewId { get; private set; }

        /// <summary>
        ///     The guid of the media that is related to this image in the export collection.
        /// </summary>
        public Guid RelatedMedia { get; private set; }
        
        /// <summary>
        ///     The title of the view to be displayed on the image.
        /// </summary>
        public string ViewTitle { get; private set; }
        
        /// <summary>
        ///     The scene type name of the view to be displayed on the image.
        /// </summary>
        public string SceneTypeName { get; private set; }
        #endregion Properties
    }
}
