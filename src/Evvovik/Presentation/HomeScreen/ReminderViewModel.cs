/*
 * Wraps one reminder model for display: it turns the reminder's due date and last run date into
 * strings and lets the user mark the reminder done through a command that is created once and
 * reused. Setting Done to true stamps today as the last execution date and calls the model's
 * SetToDone. It then raises change notifications and broadcasts an update, so other open view
 * models can refresh. Running the external program can also mark the reminder done, but only when
 * the model is flagged as automatic.
 */
using System;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Presentation.Common.Commands;
using System.Linq.Expressions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.HomeScreen;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    public class ReminderViewModel : ViewModelBase, IReminderViewModel
    {
        #region Fields
        private readonly INotificationClient _notificationClient;

        /// <summary>
        /// DateColor returns this when the due date falls before today, and otherwise returns
        /// NORMAL_COLOR.
        /// </summary>
        private const string ALARM_COLOR = "Red";
        private const string NORMAL_COLOR = "White";

        private VelnoLin.Tools.Extensions.Logging.Contracts.ILogger _logger;
        private IFenterixUICommand _doneCommand;
        private bool _done;
        #endregion

        #region .ctor
        public ReminderViewModel(IReminderModel reminderModel, ILoggerService loggerService, INotificationClient notificationClient)
        {
            _notificationClient = notificationClient;

            Model = reminderModel;

            _logger = loggerService.GetLogger(this.GetType());
            _done = false;
        }
        #endregion

        #region Commands
        public IFenterixUICommand DoneCommand
        {
            get
            {
                // The command is built on first read; it runs only while
                // HandleDoneCommandCanExecute allows it.
                if (_doneCommand is null)
                {
                    _doneCommand = new FenterixUICommand(o => SetToDone(), HandleDoneCommandCanExecute);
                }

                return _doneCommand;
            }
        }
        #endregion

        #region IReminderViewModel
        public IReminderModel Model { get; set; }

        public string Name => Model.Name;

        public string LastExecutionDate
        {
            get
            {
                // A missing date shows as an empty string, not as a default date.
                if (Model.LastExecutionDate == null)
                    return string.Empty;

                return Model.LastExecutionDate.Value.ToShortDateString();
            }
            set
            {
                // A blank or whitespace value clears the date.
                if (string.IsNullOrWhiteSpace(value))
                {
                    Model.LastExecutionDate = null;
                    return;
                }

                // Text that fails to parse leaves the previous date unchanged, and no error is
                // raised.
                if (DateTime.TryParse(value, out var result))
                    Model.LastExecutionDate = result;
            }
        }

        public string Date => Model.Date.ToShortDateString();
        /// <summary>
        /// Ticks give bindings a numeric sort key, which the formatted Date string cannot.
        /// </summary>
        public long DateTicks => Model.Date.Ticks;
        public string ExecutingProgram => Model.ExecutingProgram;

        public bool Done
        {
            get => _done;
            set
            {
                _done = value;

                // Setting false only stores the flag: the model is not touched and nothing is
                // raised or broadcast.
                if (!value)
                    return;

                // Done was updated and is set.
                LastExecutionDate = DateTime.Now.ToShortDateString();

                Model.SetToDone();

                // These notifications come after Model.SetToDone, so bindings read the values the
                // model holds once that call returns.
                RaisePropertyChanged(() => Date);
                RaisePropertyChanged(() => DateColor);
                RaisePropertyChanged(() => LastExecutionDate);
                RaisePropertyChanged(() => Done);

                // Indicate other open viewmodels that this was updated.
                _notificationClient.Inform(new ReminderUpdatedNotification(_notificationClient.ClientGuid));
            }
        }

        public bool DoneEnabled => !Model.AutomaticallySetToDone;

        public string DateColor
        {
            get
            {
                // The formatted Date is parsed back, and only whole days are compared. For
                // example, a reminder due yesterday is red, while one due today stays white. If
                // parsing fails, the colour is white.
                if (DateTime.TryParse(Date, out var date) && date.Date < DateTime.Now.Date)
                    return ALARM_COLOR;

                return NORMAL_COLOR;
            }
        }

        public void ExecuteExternalProgram()
        {
            try
            {
                // The model runs this callback. It goes through SetToDone, so an automatic
                // completion also raises notifications and broadcasts.
                var todoAction = new Action(() =>
                {
                    if (Model.AutomaticallySetToDone)
                    {
                        SetToDone();
                    }
                });

                Model.ExecuteExternalProgram(todoAction);
            }
            catch (Exception ex)
            {
                // Exceptions from the model are logged and swallowed.
                _logger.Error(ex.Message, ex);
            }
        }
        #endregion

        #region IComparable Support
        public int CompareTo(IReminderViewModel other)
        {
            // If either date cannot be parsed, the two count as equal. Otherwise year, month and
            // day are compared in that order, so 2 March sorts after 28 February of the same year.
            if (!DateTime.TryParse(other.Date, out var otherDate))
                return 0;

            if (!DateTime.TryParse(Date, out var thisDate))
                return 0;

            if (thisDate.Year > otherDate.Year)
                return 1;

            if (thisDate.Year < otherDate.Year)
                return -1;

            if (thisDate.Month > otherDate.Month)
                return 1;

            if (thisDate.Month < otherDate.Month)
                return -1;

            if (thisDate.Day > otherDate.Day)
                return 1;

            if (thisDate.Day < otherDate.Day)
                return -1;

            return 0;
        }

        private void SetToDone()
        {
            Done = true;
        }

        private bool HandleDoneCommandCanExecute(object arg)
        {
            // A null model disables the command instead of throwing.
            if (Model is null)
                return false;

            return !Model.AutomaticallySetToDone;
        }
        #endregion
    }
}
