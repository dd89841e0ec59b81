using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.MediaStorage
{
    /// <summary>
    /// Finds the file exporter that supports a file extension (e.g. ".tif"), ignoring case; null when none does.
    /// </summary>
    public class ExporterLocator : IExporterLocator
    {
        private readonly IEnumerable<IMediaFileExporter> _exporters;

        public ExporterLocator(IEnumerable<IMediaFileExporter> exporters)
        {
            _exporters = exporters.ToList();
        }

        public IMediaFileExporter GetExporter(string fileExtension)
        {
            return _exporters.FirstOrDefault(exporter => exporter.GetSupportedFileFormats()
                .Any(format => string.Equals(format.SupportedFormatExtension, fileExtension, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
