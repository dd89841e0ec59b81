/*
 * Raster exporter that encodes pixel data, described by a header, into a stream for a format key,
 * given the source media model and an anonymize flag.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;
using System.IO;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    public interface IRasterImageFileExporter: IMediaFileExporter
    {
        Stream Export(byte[] pixelData, RasterImageHeader rasterImageHeader, string formatKey,
            global::VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel mediaBaseModel, bool anonymize);
    }
}
