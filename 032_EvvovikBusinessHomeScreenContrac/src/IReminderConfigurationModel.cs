using System.ComponentModel;

namespace Evvovik.Business.HomeScreen.Contracts
{
    /// <summary>
    /// Raises property change notifications, so bound views can track the configuration as it
    /// changes.
    /// </summary>
    public interface IReminderConfigurationModel : INotifyPropertyChanged
    {
        void SaveConfiguration();

        void AddNeededRemindersIfNecessary();
    }
}
