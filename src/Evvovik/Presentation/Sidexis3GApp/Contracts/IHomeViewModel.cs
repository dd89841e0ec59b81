using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Contract of the view model HomeViewModel, as the modules and views use it.
    /// </summary>
    public interface IHomeViewModel : IViewModel<ISidexis3GAppModel>
    {
    }
}
