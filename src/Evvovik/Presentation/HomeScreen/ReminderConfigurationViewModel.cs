using System.Collections.ObjectModel;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.HomeScreen;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// The reminder page of the general settings: lists the configured reminders, edits the selected
    /// one in place, and adds or removes reminders through the configuration model, which stores
    /// the list when the settings are saved.
    /// </summary>
    public class ReminderConfigurationViewModel : ViewModelBase<IReminderConfigurationModel>, IReminderConfigurationViewModel
    {
        private Reminder _selectedReminder;

        public ReminderConfigurationViewModel()
        {
            AddReminderCommand = new FenterixUICommand(o => AddReminder(), o => Model is ReminderConfigurationModel);
            RemoveReminderCommand = new FenterixUICommand(o => RemoveReminder(), o => SelectedReminder != null && Model is ReminderConfigurationModel);
        }

        public ObservableCollection<Reminder> Reminders { get; } = new ObservableCollection<Reminder>();

        public Reminder SelectedReminder
        {
            get { return _selectedReminder; }
            set { CompareSetRaiseProperty(ref _selectedReminder, value, () => SelectedReminder); }
        }

        public IFenterixUICommand AddReminderCommand { get; }

        public IFenterixUICommand RemoveReminderCommand { get; }

        protected override void ModelChanged(IReminderConfigurationModel oldModel, IReminderConfigurationModel newModel)
        {
            Reminders.Clear();
            newModel?.ReminderList.ForEach(Reminders.Add);
            SelectedReminder = null;
        }

        private void AddReminder()
        {
            var model = (ReminderConfigurationModel)Model;
            var reminder = new Reminder { Name = string.Empty, IntervalInDays = 1, IsReminderTurnedOn = true };
            model.AddReminder(reminder);
            model.Content.IsModified = true;
            Reminders.Add(reminder);
            SelectedReminder = reminder;
        }

        private void RemoveReminder()
        {
            var model = (ReminderConfigurationModel)Model;
            model.RemoveReminder(SelectedReminder);
            model.Content.IsModified = true;
            Reminders.Remove(SelectedReminder);
            SelectedReminder = null;
        }
    }
}
