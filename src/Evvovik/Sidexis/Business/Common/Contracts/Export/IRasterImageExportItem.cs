/*
 * Pairs an exportable image view info with a file name for raster export.
 */
using VelnoLin.Business.MediaManagement.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public interface IRasterImageExportItem
    {
        ExportableImageViewInfoExt ExportableImageViewInfo { get; }

        string FileName { get; }
    }
}
