using System;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// Contract of the view model HomeScreenViewModel, as the modules and views use it.
    /// </summary>
    public interface IHomeScreenViewModel
    {
        void SelectOrder(Guid guid);
    }
}
