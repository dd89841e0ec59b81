using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.Export.Configuration;

namespace Evvovik.Presentation.Export.Contracts
{
    /// <summary>
    /// Contract of the view model ExportProfilesConfigViewModel, as the modules and views use it.
    /// </summary>
    public interface IExportProfilesConfigViewModel : IViewModel<IExportProfilesConfigModel>
    {
    }
}
