/*
 * Base view model for a screen that sets a password. Its bound command clears the old inline
 * statuses and runs Validate. It then asks the subclass's SatisfyRequirements and
 * AskForConfirmation checks, raises PasswordChanging, and runs the subclass's DoSetPassword on a
 * background task. Continuations on that task turn the outcome into an inline status entry and a
 * PasswordChanged event. HandleException maps exceptions to user-facing text, and AddInlineStatus
 * and Reset marshal collection changes onto the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Types;
using Evvovik.Galdedor.PasswordTool.Extensions;
using Evvovik.Galdedor.PasswordTool.Helpers;
using Evvovik.Galdedor.PasswordTool.Models;
using Evvovik.Sidexis.PasswordTool.Helpers;
using Evvovik.Sidexis.PasswordTool.Models;
using Evvovik.Sidexis.PasswordTool.Models.Exceptions;
using Evvovik.Sidexis.PasswordTool.Properties;
using InfrastructureAdvancedResources = VelnoLin.Infrastructure.Advanced.Properties.Resources;

namespace Evvovik.Galdedor.PasswordTool.ViewModels
{
    public abstract class PasswordSettingsViewModelBase : NotifyPropertyChangedBase
    {
        string _password;
        ICommand _setPasswordCommand;
        ICollectionView _inlineStatesView;
        string _description;
        bool _isEditEnabled;
        string _title;

        /// <summary>
        /// Raised from a task continuation, so handlers may run off the UI thread; PasswordChanging
        /// below is raised on the thread that executes the command, before the task starts.
        /// </summary>
        public event EventHandler<IPasswordChangeResult> PasswordChanged;
        public event EventHandler PasswordChanging;

        public string Description
        {
            get => _description;
            protected set
            {
                _description = value;
            }
        }

        public ObservableCollection<InlineStatusModel> InlineStates { get; set; }

        public ICollectionView InlineStatesView
        {
            get
            {
                // Built once on first access over the collection InlineStates holds at that
                // moment, sorted by Type in descending order.
                if (_inlineStatesView == null)
                {
                    _inlineStatesView = CollectionViewSource.GetDefaultView(InlineStates);
                    _inlineStatesView.SortDescriptions.Add(new SortDescription("Type", ListSortDirection.Descending));
                }

                return _inlineStatesView;
            }
        }

        public bool IsEditEnabled
        {
            get => _isEditEnabled;
            protected set
            {
                _isEditEnabled = value;
            }
        }

        public string Password
        {
            get => _password;
            set => CompareSetRaiseProperty(ref _password, value);
        }

        public ICommand SetPasswordCommand
        {
            get => _setPasswordCommand;
            private set
            {
                _setPasswordCommand = value;
            }
        }

        public string Title
        {
            get => _title;
            protected set
            {
                _title = value;
            }
        }

        protected IDialogService DialogService { get; }
        protected ILogger Logger { get; }
        protected string PasswordTitle { get; }

        protected PasswordSettingsViewModelBase(IDialogService dialogService, ILoggerService loggerService, string passwordTitle)
        {
            // Checked before GetLogger is called on it.
            if (loggerService == null)
                throw new ArgumentNullException(nameof(loggerService));

            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            // The logger is keyed by the runtime type, so it is named after the derived class.
            Logger = loggerService.GetLogger(GetType());
            PasswordTitle = passwordTitle;
            
            // The command can execute only while IsEditEnabled is true, which is false until a
            // subclass sets it.
            SetPasswordCommand = new FenterixCommand(OnSetPassword, o => IsEditEnabled);
            InlineStates = new ObservableCollection<InlineStatusModel>();
            // For passwordTitle "Admin" this gives "ADMIN " followed by the upper-cased Password
            // resource; a null passwordTitle makes ToUpper throw.
            Title = PasswordTitle.ToUpper() + " " + Resources.Password.ToUpper();
        }

        protected abstract bool AskForConfirmation();

        /// <summary>
        /// Validation exceptions show their own message, and policy exceptions look up the resource
        /// "Password_ValidationFailed_" plus the status code, which is null if no such entry
        /// exists. Anything else, including a null exception, gets the generic change-error text.
        /// </summary>
        protected virtual string HandleException(Exception exception)
        {
            if (exception is PasswordValidationException validationEx)
                return validationEx.Message;

            if (exception is PasswordPolicyException policyEx)
                return InfrastructureAdvancedResources.ResourceManager
                    .GetString($"Password_ValidationFailed_{policyEx.StatusCode}");

            return Resources.Password_ChangeErrorText;
        }

        protected virtual void OnPasswordChanged(IPasswordChangeResult args)
        {
            PasswordChanged?.Invoke(this, args);
        }

        protected virtual void OnPasswordChanging()
        {
            PasswordChanging?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Reset()
        {
            // Dispatcher.Invoke keeps collection changes on the UI thread, since task
            // continuations call this too.
            Application.Current.Dispatcher.Invoke(() => InlineStates.Clear());
        }

        protected void AddInlineStatus(InlineStatusModel inlineStatus)
        {
            Application.Current.Dispatcher.Invoke(() => InlineStates.Add(inlineStatus));
        }

        /// <summary>
        /// Runs inside the background task, so anything it throws sends control to the faulted
        /// continuation.
        /// </summary>
        protected abstract void DoSetPassword(CancellationToken cancellationToken = default);

        protected virtual void Validate()
        {
            if (string.IsNullOrWhiteSpace(Password))
                throw new PasswordValidationException(Resources.Password_ValidationFailed_PasswordNullOrWhitespace);

            // A password judged standard is rejected with the history-conflict status, so
            // HandleException shows the resource for that code.
            if (PasswordValidatorHelper.IsStandardPassword(Password))
                throw new PasswordPolicyException(NET_API_STATUS.NERR_PasswordHistConflict);
        }

        void OnSetPassword(object obj)
        {
            string status;

            // Clears statuses from any earlier attempt before new ones are added.
            Reset();

            try
            {
                Validate();
            }
            catch (Exception exception)
            {
                status = InfrastructureAdvancedResources.Password_ValidationFailedText + Environment.NewLine + HandleException(exception);
                AddInlineStatus(new InlineStatusModel(status, InlineStatusType.Error));
                Logger.Debug(exception.ToLogString("Password validation failed: " + status));
                return;
            }

            // The gates run in order: validation, then requirements, then confirmation. Failing
            // any one of them returns before PasswordChanging is raised, and the base adds no
            // status for the last two.
            if (!SatisfyRequirements())
                return;

            if (!AskForConfirmation())
                return;

            OnPasswordChanging();

            var task = new Task(() => DoSetPassword());
            // All three continuations are attached before Start, and their filters let only the
            // one matching the final state run.
            task.ContinueWith(t =>
            {
                status = Resources.Password_SuccessText + Environment.NewLine + Resources.Password_SuccessAdvice;
                AddInlineStatus(new InlineStatusModel(status, InlineStatusType.Success));

                // The success result carries the password value that was current when the
                // continuation ran.
                OnPasswordChanged(new PasswordChangeResult { Password = Password });
            }, TaskContinuationOptions.OnlyOnRanToCompletion);

            task.ContinueWith(t =>
            {
                // GetBaseException unwraps the AggregateException so HandleException can match the
                // validation or policy type. The event, by contrast, gets the aggregate itself.
                var ex = task.Exception?.GetBaseException();

                Logger.Error(ex?.ToLogString());

                status = HandleException(ex) + " " + Resources.Password_ChangeErrorAdvice;
                AddInlineStatus(new InlineStatusModel(status, InlineStatusType.Error));

                OnPasswordChanged(new PasswordChangeResult { Exception = task.Exception });
            }, TaskContinuationOptions.OnlyOnFaulted);

            task.ContinueWith(t =>
            {
                Logger.Warn("Setting the password was cancelled");

                // A canceled task normally has a null Exception, which makes HandleException
                // return the generic error text.
                status = HandleException(task.Exception?.GetBaseException()) + " " + Resources.Password_ChangeErrorAdvice;
                AddInlineStatus(new InlineStatusModel(status, InlineStatusType.Error));

                OnPasswordChanged(new PasswordChangeResult { Exception = task.Exception, Canceled = true });
            }, TaskContinuationOptions.OnlyOnCanceled);

            // Started only after the continuations are wired up.
            task.Start();
        }

        /// <summary>
        /// Returning false ends the command quietly, leaving the inline states empty after Reset.
        /// </summary>
        protected abstract bool SatisfyRequirements();
    }
}
