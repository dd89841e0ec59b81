using System.Collections.Generic;
using System.Windows;

namespace Evvovik.Api.Planning.V3.Configuration
{
    /// <summary>
    ///     Container class that contains all necessary information for rendering the export images.
    /// </summary>
    public sealed class RenderInfo
    {
        /// <summary>
        /// Created only by the host; the items are stored as the sequence given, with no copy made
        /// and nothing enumerated here.
        /// </summary>
        internal RenderInfo(IEnumerable<ImageExportItem> exportItems, Size limitSize)
        {
            ExportItems = exportItems;
            LimitSize = limitSize;
        }

        /// <summary>
        ///     The export items collection to render.
        /// </summary>
        public IEnumerable<ImageExportItem> ExportItems { get; private set; }

        /// <summary>
        ///     The image limit size.
        /// </summary>
        public Size LimitSize { get; private set; }
    }
}
