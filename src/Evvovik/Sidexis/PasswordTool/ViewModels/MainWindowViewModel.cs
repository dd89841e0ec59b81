/*
 * Main-window view model for a password tool. It hosts three password settings view models,
 * records each successfully changed password under a print label, and offers close and print
 * commands. The constructor checks the services, builds the commands, creates the settings, and
 * then subscribes to their events. Each PasswordChanging event shows the busy indicator.
 * PasswordChanged hides it and, on success, stores the password and re-evaluates whether printing
 * is allowed. Closing asks for confirmation once anything has been recorded, and printing turns
 * the recorded entries into document lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Presentation.Provisioning.Printing;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Types;
using Evvovik.Galdedor.PasswordTool.ViewModels;
using Evvovik.Galdedor.PasswordTool.Extensions;
using Evvovik.Sidexis.PasswordTool.Models;
using Evvovik.Sidexis.PasswordTool.Properties;

namespace Evvovik.Sidexis.PasswordTool.ViewModels
{
    public class MainWindowViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Maps a resource label to the latest password for that settings type. A repeated change
        /// of the same type overwrites its entry, so with three switch cases there are at most
        /// three entries.
        /// </summary>
        private readonly Dictionary<string, string> _appliedPasswordsForPrint;

        private readonly IDatabaseDescriptorManager _databaseDescriptorManager;
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;
        private readonly ILoggerService _loggerService;

        private readonly ICommand            _closeCommand;
        private readonly FenterixCommand          _printCommand;
        private readonly ObservableCollection<PasswordSettingsViewModelBase> _settings;
        private          Visibility          _busyIndicatorVisibility;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MainWindowViewModel" /> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="loggerService">The logger service.</param>
        /// <param name="databaseDescriptorManager"></param>
        /// <exception cref="ArgumentNullException">
        ///     dialogService
        ///     or
        ///     loggerService
        ///     or
        ///     databaseDescriptorManager
        /// </exception>
        public MainWindowViewModel
        (
            IDialogService dialogService,
            ILoggerService loggerService,
            IDatabaseDescriptorManager databaseDescriptorManager)
        {
            // These fields must be assigned before CreateSettings runs, because it passes them to
            // every settings view model.
            _dialogService            = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _loggerService            = loggerService ?? throw new ArgumentNullException(nameof(loggerService));
            _databaseDescriptorManager = databaseDescriptorManager ?? throw new ArgumentNullException(nameof(databaseDescriptorManager));

            // Assigned through the property rather than the field, so the collapsed state goes
            // through the same notification path as later changes.
            BusyIndicatorVisibility   = Visibility.Collapsed;
            _appliedPasswordsForPrint = new Dictionary<string, string>();

            _logger = loggerService.GetLogger(GetType());

            _closeCommand = new FenterixCommand(OnCloseApplication, _ => true);

            // The predicate reads the dictionary count. ApplyPasswordForPrinting raises this
            // command's change event after every update so bound controls can query it again.
            _printCommand = new FenterixCommand(OnPrintPasswords, _ => CanPrintPasswords());

            // Must come before SubscribeEvents, which iterates Settings to attach the handlers.
            _settings = CreateSettings();

            SubscribeEvents();
        }

        /// <summary>
        ///     Gets the close command.
        /// </summary>
        /// <value>
        ///     The close command.
        /// </value>
        public ICommand CloseCommand => _closeCommand;

        /// <summary>
        ///     Gets the print command.
        /// </summary>
        /// <value>
        ///     The print passwords command.
        /// </value>
        public FenterixCommand PrintCommand => _printCommand;

        /// <summary>
        ///     Gets the value indicating whether a busy indicator is visible.
        /// </summary>
        /// <value>
        ///     The busy indicator visibility.
        /// </value>
        public Visibility BusyIndicatorVisibility
        {
            get => _busyIndicatorVisibility;
            set => CompareSetRaiseProperty(ref _busyIndicatorVisibility,
                                           value);
        }

        /// <summary>
        ///     Gets the password settings.
        /// </summary>
        /// <value>
        ///     The password settings view models.
        /// </value>
        public ObservableCollection<PasswordSettingsViewModelBase> Settings => _settings;

        /// <summary>
        /// With an empty dictionary the count is 0 and the result is false. If the dictionary were
        /// null, the lifted comparison null &gt; 0 would also give false.
        /// </summary>
        private bool CanPrintPasswords() => _appliedPasswordsForPrint?.Count > 0;

        /// <summary>
        /// Three view models, each given the same three services. The list is fixed at construction
        /// and this class never adds or removes items.
        /// </summary>
        private ObservableCollection<PasswordSettingsViewModelBase> CreateSettings() =>
            new ObservableCollection<PasswordSettingsViewModelBase>
            {
                new SaPasswordSettingsViewModel(
                    _dialogService,
                    _loggerService,
                    _databaseDescriptorManager),
                new Sidexis4ServicePasswordSettingsViewModel(
                    _dialogService,
                    _loggerService,
                    _databaseDescriptorManager),
                new Sidexis4AdminPasswordSettingsViewModel(
                    _dialogService,
                    _loggerService,
                    _databaseDescriptorManager)
            };

        private void OnCloseApplication(object arg)
        {
            // With nothing recorded the application shuts down without any prompt.
            if (_appliedPasswordsForPrint?.Count > 0)
            {
                var closeOption = new Option(Resources.Btn_CloseTooltip);
                var cancelOption = new Option(Resources.OptionCancel);

                var options = new OptionsDialogData(
                                                    Resources.CloseDialogTitle,
                                                    Resources.CloseDialogQuestion,
                                                    new[] { closeOption, cancelOption },
                                                    OptionsIcon.Question);

                // The returned option is compared by reference with closeOption.
                var result = _dialogService.ShowOptionsDialog(options);

                // Any result other than that exact instance keeps the application open, whether it
                // is the cancel option or anything else the dialog returns.
                if (result != closeOption)
                {
                    return;
                }
            }

            // Ends the WPF application. This is reached directly when nothing is recorded, or
            // after the user confirms.
            Application.Current.Shutdown();
        }

        private void OnPrintPasswords(object arg)
        {
            try
            {
                var passwordLines = new List<PasswordDocumentLine>();
                // One line per dictionary entry, in enumeration order. Two recorded passwords give
                // two lines.
                foreach (var appliedPasswordForPrint in _appliedPasswordsForPrint)
                {
                    passwordLines.Add(new PasswordDocumentLine
                                      {
                                          PasswordLabel = appliedPasswordForPrint.Key,
                                          Password      = appliedPasswordForPrint.Value
                                      });
                }

                var documentContent = new PasswordDocumentContent
                                      {
                                          HeaderText   = Resources.PrintPassword_DocumentDescription,
                                          FooterText   = Resources.PrintPassword_DocumentFooter,
                                          PasswordLines = passwordLines
                                      };

                // The dialog title and the document content are passed separately. A false result
                // skips the audit log entry below.
                var isPrinted = PasswordPrinter.PrintWithPrintDialog(Resources.PrintPassword_DocumentTitle,
                                                                     documentContent);

                if (!isPrinted)
                {
                    return;
                }

                // Only the Windows domain and user name are logged, never the password values.
                _logger.Info($"Passwords have been printed by user '{Environment.UserDomainName}' ({Environment.UserName})");
            }
            catch (Exception exception)
            {
                // Any exception from building or printing the document is logged here and not
                // rethrown, so the command never propagates it to the caller.
                _logger.Error(exception.ToLogString());
            }
        }

        private void SubscribeEvents()
        {
            // Settings is assigned in the constructor before this method runs, so the loop runs
            // over all three items.
            if (Settings != null)
            {
                foreach (var setting in Settings)
                {
                    // Shows the busy indicator while a settings view model changes its password.
                    setting.PasswordChanging += (viewModel, _) => BusyIndicatorVisibility = Visibility.Visible;
                    setting.PasswordChanged += (viewModel, passwordChangeResult) =>
                                               {
                                                   // The indicator is hidden before the result is
                                                   // checked, so a failed change does not leave it
                                                   // visible.
                                                   BusyIndicatorVisibility = Visibility.Collapsed;

                                                   // A failed change leaves the recorded passwords and
                                                   // the print command's state untouched.
                                                   if (!passwordChangeResult.PasswordChangedSuccessfully)
                                                   {
                                                       return;
                                                   }

                                                   // The event sender identifies which label the
                                                   // password is stored under.
                                                   ApplyPasswordForPrinting(viewModel, passwordChangeResult.Password);
                                               };
                }
            }
        }

        private void ApplyPasswordForPrinting(object viewModel, string password)
        {
            // Matching is by runtime type. For example, two successful SA changes with passwords a
            // and then b leave a single SA entry holding b.
            switch (viewModel)
            {
                case SaPasswordSettingsViewModel _:
                    _appliedPasswordsForPrint[Resources.PrintPassword_DocumentSAPassword] = password;
                    break;
                case Sidexis4ServicePasswordSettingsViewModel _:
                    _appliedPasswordsForPrint[Resources.PrintPassword_DocumentSidexis4ServicePassword] = password;
                    break;
                case Sidexis4AdminPasswordSettingsViewModel _:
                    _appliedPasswordsForPrint[Resources.PrintPassword_DocumentSystemAdminPassword] = password;
                    break;
                default:
                    // An unrecognised sender is logged and not stored. The command's change event
                    // is still raised below, but the count has not changed.
                    _logger.Warn($"The view model '{viewModel?.GetType().FullName}' is not supported for printing");
                    break;
            }

            // Makes the print command re-run CanPrintPasswords. After the first successful change
            // this flips it from false to true.
            PrintCommand.RaiseCanExecuteChangedEvent();
        }
    }
}
