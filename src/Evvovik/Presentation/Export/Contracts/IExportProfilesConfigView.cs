using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Export.Contracts
{
    /// <summary>
    /// Contract of the view ExportProfilesConfigView, as the modules and views use it.
    /// </summary>
    public interface IExportProfilesConfigView : IView<IExportProfilesConfigViewModel>
    {
    }
}
