using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// Contract of the view EMailExportConfigView, as the modules and views use it.
    /// </summary>
    public interface IEMailExportConfigView : IView<IEMailExportConfigViewModel>
    {
    }
}
