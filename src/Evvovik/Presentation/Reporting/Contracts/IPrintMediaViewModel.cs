using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting.Contracts
{
    /// <summary>
    /// Contract of the view model PrintMediaViewModel, as the modules and views use it.
    /// </summary>
    public interface IPrintMediaViewModel : IViewModel<IPrintMediaModel>
    {
    }
}
