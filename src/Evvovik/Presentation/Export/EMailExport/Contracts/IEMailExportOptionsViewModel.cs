using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// Contract of the view model EMailExportOptionsViewModel, as the modules and views use it.
    /// </summary>
    public interface IEMailExportOptionsViewModel : IViewModel<IEMailExportModel>
    {
    }
}
