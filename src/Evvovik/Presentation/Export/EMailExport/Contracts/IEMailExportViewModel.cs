using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// Contract of the view model EMailExportViewModel, as the modules and views use it.
    /// </summary>
    public interface IEMailExportViewModel : IViewModel<IEMailExportModel>
    {
    }
}
