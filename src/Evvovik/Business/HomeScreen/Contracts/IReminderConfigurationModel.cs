using System.Collections.Generic;
using System.ComponentModel;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;

namespace Evvovik.Business.HomeScreen.Contracts
{
    /// <summary>
    /// Raises property change notifications, so bound views can track the configuration as it
    /// changes.
    /// </summary>
    public interface IReminderConfigurationModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The reminders of the global configuration, as last loaded or changed.
        /// </summary>
        List<Reminder> ReminderList { get; }

        void SaveConfiguration();

        void AddNeededRemindersIfNecessary();
    }
}
