using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// This payload carries the images to write as files, the target folder and the file format.
    /// </summary>
    public class RasterImageExportPayload
    {
        public RasterImageExportPayload(IEnumerable<IRasterImageExportItem> exportItems, bool anonymize, string exportDirectory, CodecFileFormat codecFileFormat, bool waitForCompletion)
        {
            ExportItems = exportItems;
            Anonymize = anonymize;
            ExportDirectory = exportDirectory;
            CodecFileFormat = codecFileFormat;
            WaitForCompletion = waitForCompletion;
        }

        public IEnumerable<IRasterImageExportItem> ExportItems { get; }
        public bool Anonymize { get; }
        public string ExportDirectory { get; }
        public CodecFileFormat CodecFileFormat { get; }

        /// <summary>
        /// True runs the export on the caller's thread; false runs it in the background.
        /// </summary>
        public bool WaitForCompletion { get; }
    }
}
