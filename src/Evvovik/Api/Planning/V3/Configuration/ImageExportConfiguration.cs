namespace Evvovik.Api.Planning.V3.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Runtime.AggregationContexts;

    /// <summary>
    ///     A configuration object to configure the export of custom image file formats.
    /// </summary>
    public sealed class ImageExportConfiguration
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Constructor for the image export configuration class.
        /// </summary>
        /// <param name="queryExportItems">
        ///     The query method for enumerating export items, which subsequently will be the input for
        ///     rendering the export images.
        /// </param>
        /// <param name="render">
        ///     The render function that is used to transfer the export items into a sequence of bitmaps. Each bitmap
        ///     corresponds to a single image in the exported file. If a multi-part (page) image file format is implemented,
        ///     multiple export items can be passed into one bitmap buffer allowing having multiple pages in the output image
        ///     collection. If, on the other hand, a single page file format (e.g. JPG) should be utilized, each export item is to
        ///     be rendered into a dedicated bitmap. Please note that the order of the input parameters must correspond the order
        ///     of the output parameters.
        /// </param>
        public ImageExportConfiguration(Func<IWorkspaceContext, IEnumerable<ImageExportItem>>
                queryExportItems, Func<RenderInfo, IEnumerable<BitmapSource>> render)
        {
            // Both delegates are required; neither the item query nor the renderer has a default.
            Assertion.NotNull(queryExportItems, () => queryExportItems);
            Assertion.NotNull(render, () => render);

            // Stored without being invoked; the host calls QueryExportItems first and then passes
            // its items to Render inside a RenderInfo.
            QueryExportItems = queryExportItems;
            Render = render;
        }

        #endregion Constructors and Destructors

        #region Properties

        internal Func<IWorkspaceContext, IEnumerable<ImageExportItem>> QueryExportItems { get; private set; }
        internal Func<RenderInfo, IEnumerable<BitmapSource>> Render { get; private set; }

        #endregion Properties
    }
}
