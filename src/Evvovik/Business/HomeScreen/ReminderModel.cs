/*
 * Wraps one stored Reminder for display and action, exposing its values and letting the user mark
 * it done or run its program. SetToDone moves the reminder date forward by its interval and copies
 * the wrapped reminder's values onto matching entries in the shared configuration list. It then
 * stores that list, which also informs other clients. ExecuteExternalProgram starts the configured
 * program. For reminders that require a restart, it first asks the user and afterwards closes the
 * application through the close workflow.
 */
using System;
using System.Diagnostics;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Resources = Evvovik.Sidexis.Common.Resources.Properties.Resources;

namespace Evvovik.Business.HomeScreen
{
  public class ReminderModel : IReminderModel
  {
    #region Fields

    private readonly Reminder _reminder;
    private readonly IReminderConfigurationModel _reminderConfigurationModel;
    private readonly IDialogService _dialogService;
    private readonly CloseApplicationWorkflow _closeApplicationWorkflow;
    private readonly IFenterixEventAggregator _eventAggregator;

    #endregion


    #region Constructors
    public ReminderModel(Reminder reminder, IReminderConfigurationModel reminderConfigurationModel, IDialogService dialogService, CloseApplicationWorkflow closeApplicationWorkflow, IFenterixEventAggregator eventAggregator)
    {
      _reminder = reminder;
      _reminderConfigurationModel = reminderConfigurationModel;
      _dialogService = dialogService;
      _closeApplicationWorkflow = closeApplicationWorkflow;
      _eventAggregator = eventAggregator;
    }
    #endregion

    #region Public properties

    public bool IsSidexisRestartRequired => _reminder.IsSidexisRestartRequired;

    public string Name => _reminder.Name;
    public DateTime? LastExecutionDate
    {
      get => _reminder.LastExecutionDate.HasValue ? _reminder.LastExecutionDate.Value : (DateTime?)null;
      set => _reminder.LastExecutionDate = value;
    }
    public DateTime Date
    {
      // An unset reminder date reads as the current time, but nothing is written back to the
      // reminder.
      get => _reminder.ReminderDate.HasValue ? _reminder.ReminderDate.Value : DateTime.Now;
      set
      {
        _reminder.ReminderDate = value;
      }
    }

    public int Interval => _reminder.IntervalInDays;

    public string ExecutingProgram => _reminder.ExecutingProgram;

    public bool AutomaticallySetToDone => _reminder.AutomaticallySetToDone;

    #endregion

    #region Public methods

    /// <summary>
    /// The date becomes now plus the interval: an interval of 28 gives 28 days from now, and an
    /// interval of 0 gives now.
    /// </summary>
    public void SetToDone()
    {
      // Set new reminder date and calculate the new reminder date.
      Date = DateTime.Now.AddDays(Interval);

      // Search reminder.
      foreach (Reminder globalReminder in _reminderConfigurationModel.ReminderList)
      {
        // Matches by Name rather than Key, and updates every entry with that name, not just the
        // first.
        if (globalReminder.Name == Name)
        {
          // Found reminder --> set new reminder date
          globalReminder.ReminderDate = _reminder.ReminderDate;
          globalReminder.AutomaticallySetToDone = _reminder.AutomaticallySetToDone;
          globalReminder.IntervalInDays = _reminder.IntervalInDays;
          globalReminder.ExecutingProgram = _reminder.ExecutingProgram;
          globalReminder.IsReminderTurnedOn = _reminder.IsReminderTurnedOn;
          globalReminder.Key = _reminder.Key;
          globalReminder.LastExecutionDate = _reminder.LastExecutionDate;
        }
      }

      // Store changes.
      _reminderConfigurationModel.SaveConfiguration();
    }

    public void ExecuteExternalProgram(Action postAction = null)
    {
      if (System.String.IsNullOrWhiteSpace(ExecutingProgram))
      {
        return;
      }

      if (IsSidexisRestartRequired)
      {
        Option optionContinue = new Option(String.Format(Resources.RestartRequiredContinueOption, Name));
        Option optionCancel = new Option(Resources.Label_Cancel);
        OptionsDialogData restartDialogData = new OptionsDialogData(ApplicationInfo.Product, String.Format(Resources.RestartRequiredMessage, Name), new System.Collections.Generic.List<Option> { optionContinue, optionCancel });
        // Compares by reference with the cancel option, so only that choice stops here and any
        // other result continues.
        if ((object)_dialogService.ShowOptionsDialog(restartDialogData) == optionCancel)
        {
          return;
        }

        // Check if the workflow can be done.
        if (!_closeApplicationWorkflow.CanExecute)
        {
          // Publishes a confirm message and starts nothing when the application cannot be closed,
          // so the program does not run without the restart.
          _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage("Cannot close.", null));
          return;
        }
      }

      // Starts the program with empty arguments without waiting for it to exit; postAction runs
      // right after the start and before any close.
      Process.Start(ExecutingProgram, String.Empty);
      postAction?.Invoke();

      // If Sidexis restart is required, close application.
      if (IsSidexisRestartRequired)
      {
        // Closes the application after the program has started, as the user agreed to in the
        // dialog above.
        _closeApplicationWorkflow.ExecuteIfPossible();
      }
    }

    #endregion
  }
}
