using System;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// Contract of the view model ReminderViewModel, as the modules and views use it. The home
    /// screen sorts its reminder queue by this comparison, the earliest due day first.
    /// </summary>
    public interface IReminderViewModel : IComparable<IReminderViewModel>
    {
        string Date { get; }
    }
}
