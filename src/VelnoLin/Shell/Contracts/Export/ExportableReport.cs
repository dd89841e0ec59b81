/*
 * Holds a report ready for export: a preview image, the page images and a metadata byte array, all
 * fixed at construction.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Shell.Contracts.Export
{
    public class ExportableReport
    {
        private byte[] _metadata;
        
        public ExportableReport(IFenterixRasterImage previewIcon, IEnumerable<IFenterixRasterImage> pages, byte[] metadata)
        {
            PreviewIcon = previewIcon;
            Pages = pages;
            _metadata = metadata;
        }
        
        public IFenterixRasterImage PreviewIcon { get; }
        
        public IEnumerable<IFenterixRasterImage> Pages { get; }
        
        public byte[] TryGetMetdata()
        {
            // Returns the stored array itself, which is null when null was passed in.
            return _metadata;
        }
    }
}
