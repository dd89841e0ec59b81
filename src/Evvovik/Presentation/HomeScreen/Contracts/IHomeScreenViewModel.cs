using System;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// Contract of the view model HomeScreenViewModel, as the modules and views use it.
    /// </summary>
    public interface IHomeScreenViewModel : IViewModel<IHomeScreen>
    {
        void SelectOrder(Guid guid);
    }
}
