/*
 * Contract for exporting raster image items to a directory: the directory and an error resource
 * for it, show, confirm and cancel operations, and an ExportFinished event.
 */
using System;
using System.Collections.Generic;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;


namespace Evvovik.Presentation.Export.RasterImageExport.Contracts
{
    public interface IRasterImageExportModel : IExportOptions
    {
        string ExportDirectory { get; set; }

        event Action ExportFinished;

        string ExportDirectoyErrorResource();
        void ShowExport();
        void ConfirmExport(IList<IRasterImageExportItem> exportItems);
        void CancelExport(bool navigateBack);
    }
}
