/*
 * Base exporter contract that reports the codec file formats it supports.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    public interface IMediaFileExporter
    {
        List<CodecFileFormat> GetSupportedFileFormats();
    }
}
