/*
 * Contract for the e-mail export flow: showing the dialog, exporting raster image items,
 * cancelling with optional navigation back, and checks for exportability and a mail profile.
 */
using System.Collections.Generic;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    public interface IEMailExportModel : IExportOptions
    {
        void ShowExport();
        void PerformExport(IList<IRasterImageExportItem> exportItems);
        void CancelExport(bool navigateBack);
        bool CanExport();
        bool IsOutlookInstalled();
    }
}
