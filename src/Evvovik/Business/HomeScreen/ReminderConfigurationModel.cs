/*
 * Holds the global reminder list, loads it from and stores it to the global configuration, and
 * informs other clients through the notification client whenever it stores. The constructor adds a
 * settings category whose content builds the configuration view and calls SaveConfiguration and
 * LoadConfiguration for save and load. It then loads at once, so ReminderList is set before any
 * other member runs. AddNeededRemindersIfNecessary keeps three keyed reminders present and
 * localized, and stores only when it changed something. Callers edit the list through AddReminder
 * and RemoveReminder and persist it with SaveConfiguration.
 */
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Types;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using System;
using System.Collections.Generic;
using Resources = Evvovik.HomeScreen.Resources.Properties.Resources;

namespace Evvovik.Business.HomeScreen
{
  public class ReminderConfigurationModel : NotifyPropertyChangedBase, IReminderConfigurationModel
  {
    #region Constants

    /// <summary>
    /// Keys identify the fixed reminders independently of their names, which this class rewrites to
    /// the current localized resource text.
    /// </summary>
    private const string DATA_BACKUP_KEY = "DataBackup";
    private const string CONSTANCY_TEST_KEY = "ConstancyTest";
    private const string MONITOR_CONSTANCY_KEY = "MonitorConstancy";

    #endregion

    #region Fields

    private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;
    private readonly INotificationClient _notificationClient;

    #endregion

    #region Constructors

    public ReminderConfigurationModel(INotificationClient notificationClient, IFenterixCategorizedConfiguration fenterixConfiguration, ILayoutManager layoutManager, ISettingsManager settingsManager)
    {
      _notificationClient = notificationClient;
      _fenterixConfiguration = fenterixConfiguration;

      // The settings argument given to the save and load delegates is ignored; the view is built
      // only when the content invokes the factory.
      Content content = new Content(() => CreateLayoutableView(layoutManager), settings => SaveConfiguration(), settings => LoadConfiguration());

      var workspace = settingsManager.CreateSection("UiWorkspaceSelect_General", BasicResources.GeneralSettings, BasicResources.GeneralSettings, new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconSettings.png"), 1);
      workspace.AddCategory("ReminderCategory", Resources.Reminder, 1000, null, content, null, false);

      Content = content;

      // Without this load ReminderList would be null, and the list methods would throw on it.
      LoadConfiguration();
    }
    #endregion

    #region Public properties

    public List<Reminder> ReminderList { get; private set; }

    public IContent Content { get; private set; }

    #endregion

    #region Public methods

    public void AddReminder(Reminder reminder)
    {
      // Trimming keeps surrounding whitespace out of stored names and program paths; null values
      // stay null through the ?. operator.
      reminder.Name = reminder.Name?.Trim();
      reminder.ExecutingProgram = reminder.ExecutingProgram?.Trim();
      ReminderList.Add(reminder);
    }

    public void RemoveReminder(Reminder reminder)
    {
      // Removes the first element equal to the argument by Reminder's equality; if none matches,
      // the list is unchanged and no error is raised.
      ReminderList.Remove(reminder);
    }

    /// <summary>
    /// Stores the live list itself, not a copy, so the configuration object and ReminderList refer
    /// to the same list; the notification carries this client's Guid.
    /// </summary>
    public void SaveConfiguration()
    {
      // Create config.
      ReminderConfiguration reminderConfiguration = new ReminderConfiguration
      {
        ReminderCollection = ReminderList
      };

      // Save config.
      _fenterixConfiguration.StoreGlobalConfigurationFor(reminderConfiguration);

      // Inform clients.
      _notificationClient.Inform(new ReminderUpdatedNotification(_notificationClient.ClientGuid));
    }

    /// <summary>
    /// Ensures the three keyed reminders exist and carry names in the current language, storing
    /// only when something changed, and then informs clients (the home screen shown before this).
    /// </summary>
    public void AddNeededRemindersIfNecessary()
    {
      // If several reminders share a key, the last one in the list wins because the loop never
      // breaks.
      Reminder backupReminder = null;
      Reminder constancyReminder = null;
      Reminder monitorReminder = null;
      bool changes = false;

      //Select Reminders.
      foreach (Reminder reminder in ReminderList)
      {
        if (!string.IsNullOrEmpty(reminder.Key) && reminder.Key == DATA_BACKUP_KEY)
        {
          // Found reminder
          backupReminder = reminder;
        }
        if (!string.IsNullOrEmpty(reminder.Key) && reminder.Key == CONSTANCY_TEST_KEY)
        {
          // Found reminder
          constancyReminder = reminder;
        }
        if (!string.IsNullOrEmpty(reminder.Key) && reminder.Key == MONITOR_CONSTANCY_KEY)
        {
          // Found reminder
          monitorReminder = reminder;
        }
      }

      // Create Reminder if not exist.
      if (backupReminder == null)
      {
        // Create reminder
        Reminder reminder = new Reminder
        {
          Key = DATA_BACKUP_KEY,
          Name = Resources.DataBackup,
          ReminderDate = DateTime.Now
        };
        // New fixed reminders are dated now; for example, a configuration with no stored reminders
        // gets all three added by this method, followed by a single store.
        ReminderList.Add(reminder);
        changes = true;
      }
      else if (backupReminder.Name != Resources.DataBackup)
      {
        // An existing reminder stored under another language's name is renamed, and that alone
        // counts as a change.
        backupReminder.Name = Resources.DataBackup;
        changes = true;
      }

      if (constancyReminder == null)
      {
        // The constancy test repeats every 28 days and sets IsSidexisRestartRequired.
        Reminder reminder = new Reminder
        {
          Key = CONSTANCY_TEST_KEY,
          Name = Resources.ConstancyTest,
          ReminderDate = DateTime.Now,
          IntervalInDays = 28,
          IsSidexisRestartRequired = true
        };
        ReminderList.Add(reminder);
        changes = true;
      }
      else if (constancyReminder.Name != Resources.ConstancyTest || constancyReminder.IsSidexisRestartRequired == false)
      {
        // Update name to accordant localization.
        if (constancyReminder.Name != Resources.ConstancyTest)
        {
          constancyReminder.Name = Resources.ConstancyTest;
        }

        // Activate as Sidexis restart is required.
        if (!constancyReminder.IsSidexisRestartRequired)
        {
          constancyReminder.IsSidexisRestartRequired = true;
        }

        // Either a rename or turning IsSidexisRestartRequired back on marks a change, so an
        // existing constancy reminder always leaves here with that flag set.
        changes = true;
      }

      if (monitorReminder == null)
      {
        // Create reminder
        Reminder reminder = new Reminder
        {
          Key = MONITOR_CONSTANCY_KEY,
          Name = Resources.MonitorConstancy,
          ReminderDate = DateTime.Now
        };
        ReminderList.Add(reminder);
        changes = true;
      }
      else if (monitorReminder.Name != Resources.MonitorConstancy)
      {
        monitorReminder.Name = Resources.MonitorConstancy;
        changes = true;
      }

      // Save changes.
      if (changes)
      {
        // Create config.
        ReminderConfiguration reminderConfiguration = new ReminderConfiguration
        {
          ReminderCollection = ReminderList
        };
        // Save
        _fenterixConfiguration.StoreGlobalConfigurationFor(reminderConfiguration);
        // Same store-and-inform sequence as SaveConfiguration; when nothing changed, neither a
        // store nor a notification happens.
        _notificationClient.Inform(new ReminderUpdatedNotification(_notificationClient.ClientGuid));
      }
    }

    #endregion

    #region Private methods

    private object CreateLayoutableView(ILayoutManager layoutManager)
    {
      // Creates a new view on each call with this model as its context, and returns only the inner
      // View object to the settings content.
      var view = layoutManager.CreateLayoutableView<IReminderConfigurationView, IReminderConfigurationViewModel, IReminderConfigurationModel>(ContextCategory.Main, this);
      view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
      return view.View;
    }

    private void LoadConfiguration()
    {
      // Load.
      ReminderConfiguration reminderConfiguration = _fenterixConfiguration.LoadGlobalConfigurationFor<ReminderConfiguration>();

      // A stored configuration without a collection yields an empty list, so ReminderList is not
      // null after a successful load.
      ReminderList = reminderConfiguration.ReminderCollection ?? new List<Reminder>();

      // Each reload replaces the list reference and drops edits not yet saved; this notification
      // lets bindings pick up the new list.
      RaisePropertyChanged(() => ReminderList);
    }
    #endregion
  }
}
