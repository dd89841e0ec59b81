namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// Contract of the view model ReminderViewModel, as the modules and views use it.
    /// </summary>
    public interface IReminderViewModel
    {
        string Date { get; }
    }
}
