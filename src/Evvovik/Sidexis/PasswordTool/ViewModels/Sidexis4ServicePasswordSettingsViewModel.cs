/*
 * Changes the password of the local Windows user sidexis4service and of the database users that
 * depend on it. The constructor checks whether the repository share and the SQL Server are remote.
 * The confirmation dialog and the final warnings read those results. SatisfyRequirements collects
 * an sa password, which DoSetPassword needs to open its administrator connection. DoSetPassword
 * stops the services and, inside one SQL transaction, backs up two configuration files, sets three
 * database user passwords, writes the matching values into the files and sets the Windows user
 * password. After the commit it updates the service logons and scheduled tasks, then restarts the
 * services. Each external step runs under RetryHandler.Retry, and its final failure becomes a
 * typed exception that HandleException maps to a user message.
 */
using Microsoft.SqlServer.Management.Common;
using VelnoLin.Fundamentals.Cryptography;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Galdedor.PasswordTool.ViewModels;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Infrastructure.Advanced.TaskSchedulerManagement;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.Galdedor.PasswordTool.Extensions;
using Evvovik.Galdedor.PasswordTool.Helpers;
using Evvovik.Galdedor.PasswordTool.Models;
using Evvovik.Sidexis.PasswordTool.Helpers;
using Evvovik.Sidexis.PasswordTool.Models;
using Evvovik.Sidexis.PasswordTool.Models.Exceptions;
using Evvovik.Sidexis.PasswordTool.Properties;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Input;
using System.Xml;

namespace Evvovik.Sidexis.PasswordTool.ViewModels
{
    /// <summary>
    /// Builds on the base password view model, which supplies Password, Logger, DialogService and
    /// AddInlineStatus, and overrides its confirmation, requirement, validation, execution and
    /// error-message hooks.
    /// </summary>
    public class Sidexis4ServicePasswordSettingsViewModel : PasswordSettingsViewModelBase
    {
        #region Fields

        /// <summary>
        /// Provides the connection settings and the paths of the default and admin configuration
        /// files; every database and configuration-file step in this class goes through it.
        /// </summary>
        private readonly IDatabaseDescriptorManager _databaseDescriptorManager;
        /// <summary>
        /// True when either repository path in the media share configuration is not local; set by
        /// CanSetPassword during construction, then read by AskForConfirmation and at the end of
        /// DoSetPassword.
        /// </summary>
        private bool _isPDataRemote;
        /// <summary>
        /// True when the server named in the default configuration is not local; stays false if the
        /// PDATA check already failed, because CanSetPassword returns before reaching the SQL
        /// check.
        /// </summary>
        private bool _isSqlServerRemote;

        #endregion Fields

        /// <summary>
        /// IsEditEnabled is decided once, here, so the remote checks run when the view model is
        /// created; any exception in them leaves editing disabled rather than propagating.
        /// </summary>
        public Sidexis4ServicePasswordSettingsViewModel(IDialogService dialogService, ILoggerService loggerService, IDatabaseDescriptorManager databaseDescriptorManager)
            : base(dialogService, loggerService, Resources.PasswordTitle_Service)
        {
            _databaseDescriptorManager = databaseDescriptorManager;
            Description = Resources.PasswordDescription_Service;
            IsEditEnabled = CanSetPassword();
        }

        #region Properties

        /// <summary>
        /// The sa password entered in SatisfyRequirements; DoSetPassword uses it to open the
        /// administrator connection, and Reset clears it to null so each run must ask again.
        /// </summary>
        private string SaPassword { get; set; }

        #endregion Properties

        #region Protected Methods

        /// <summary>
        /// Always lists the client warning, plus one more item for each remote condition, so the
        /// dialog shows one to three check items.
        /// </summary>
        protected override bool AskForConfirmation()
        {
            var yes = new VelnoLin.Shell.Contracts.Dialog.Option(Resources.OptionYes);

            var question = $"{Resources.DialogQuestion_Service}{Environment.NewLine}{Environment.NewLine}{Resources.DialogSubheader_Service}";

            var checkedOptions = new List<CheckedOptionItem>
            {
                new CheckedOptionItem(false, true, Resources.SidexisClients_WarningText),
            };

            if (_isPDataRemote)
            {
                checkedOptions.Add(new CheckedOptionItem(false, true, Resources.PDataRemote_WarningText));
            }

            if (_isSqlServerRemote)
            {
                checkedOptions.Add(new CheckedOptionItem(false, true, Resources.SqlServerRemote_WarningText));
            }

            var dialogData = new CheckedOptionsDialogData(Resources.DialogTitle, question, new List<VelnoLin.Shell.Contracts.Dialog.Option>
            {
                yes,
                new VelnoLin.Shell.Contracts.Dialog.Option(Resources.OptionCancel, isCancellation: true),
            }, checkedOptions, OptionsIcon.Warning);

            // Compares against the yes instance created above, so only that exact option counts as
            // consent; Cancel or any other result returns false.
            return DialogService.ShowOptionsDialog(dialogData) == yes;
        }

        /// <summary>
        /// The order is stop services, transactional changes, commit, post-commit updates, restart.
        /// The database, configuration files and Windows user are changed before the commit, so a
        /// failure there can be rolled back and the files restored. The service logons and
        /// scheduled tasks are changed after it.
        /// </summary>
        protected override void DoSetPassword(CancellationToken cancellationToken = default)
        {
            // Tells the outer catch whether the services are down and need a restart; it is set
            // only after StopServices returns, so a failed stop does not trigger a restart
            // attempt.
            var servicesStopped = false;
            try
            {
                Logger.Info("Setting the Sidexis4 service password");

                // ensure that the sidexis services are stopped
                StopServices(cancellationToken);
                servicesStopped = true;

                // Opened before the inner try, so a failed connection skips the finally and goes
                // straight to the outer catch, which restarts the stopped services.
                var connection = VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement.DbHelper.OpenConnection(_databaseDescriptorManager.GetFromAdminConfig().AsSystemAdministrator(SaPassword).BuildConnectionString());
                try
                {
                    try
                    {
                        // The commit below is reached only if the backups, database user changes,
                        // file updates and Windows user change all succeed; any exception from
                        // them leads to the rollback in the catch.
                        connection.BeginTransaction();

                        // backup the hibernate configuration files
                        BackupConfigFile(_databaseDescriptorManager.ConfigurationLocator.GetDefaultConfigFilePath(), cancellationToken);
                        // Both backups are taken before SetInternalDatabasePasswords rewrites
                        // these same two files, so RestoreConfigFile has copies to roll back to.
                        BackupConfigFile(_databaseDescriptorManager.ConfigurationLocator.GetAdminConfigFilePath(), cancellationToken);

                        // set internal database users S4DbAdmin, S4DbUser and S4DbService
                        SetInternalDatabasePasswords(connection, Password, cancellationToken);

                        // set password of windows user sidexis4Service
                        SetWindowsUserPassword(Password, cancellationToken);

                        connection.CommitTransaction();
                    }
                    catch (Exception)
                    {
                        // The database rollback comes before the file restore. A restore failure
                        // is only logged, so the exception rethrown below is still the one from
                        // the failed step, and that is the one HandleException sees.
                        Logger.Warn("Error occurred while setting the passwords of the Sidexis4 service and database users! Trying to rollback the changes...");

                        connection.RollBackTransaction();

                        try
                        {
                            // rollback hibernate configuration file changes
                            RestoreConfigFile(_databaseDescriptorManager.ConfigurationLocator.GetDefaultConfigFilePath(), cancellationToken);
                            RestoreConfigFile(_databaseDescriptorManager.ConfigurationLocator.GetAdminConfigFilePath(), cancellationToken);
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e.ToLogString("Error occurred while rolling back the hibernate configuration file changes!"));
                        }

                        throw;
                    }
                }
                finally
                {
                    // Runs on both success and failure, so the sa connection is closed before the
                    // post-commit steps or the outer catch run.
                    Logger.Debug("Closing SQL connection");
                    if (connection != null)
                    {
                        connection.Disconnect();
                    }
                }

                // delete backup configuration files
                try
                {
                    // Reached only after a successful commit. A failure to delete a backup is
                    // logged and swallowed, so leftover backup files do not turn a committed
                    // change into a reported error.
                    DeleteBackupConfigFile(_databaseDescriptorManager.ConfigurationLocator.GetDefaultConfigFilePath(), cancellationToken);
                    DeleteBackupConfigFile(_databaseDescriptorManager.ConfigurationLocator.GetAdminConfigFilePath(), cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Error(e.ToLogString());
                }

                // set password in the services' startup profiles
                ChangeServicesStartupProfilePassword(Password, cancellationToken);

                // set password in the task scheduler profiles
                ChangeWindowsScheduleTasksProfilePassword(Password, cancellationToken);

                // Cleared before the normal start so that, if StartServices fails here, the outer
                // catch does not try to start the services a second time. The service-profile and
                // scheduled-task updates above run after the commit. If they fail, the database,
                // files and Windows user keep the new password, and the catch only restarts the
                // services.
                servicesStopped = false;
                StartServices(cancellationToken);

                // The combined warning takes precedence when both are remote; otherwise at most
                // one single warning is added, and none when both are local.
                if (_isPDataRemote && _isSqlServerRemote)
                {
                    AddInlineStatus(new InlineStatusModel(Resources.PDataAndSqlServerRemote_InlineWarning, InlineStatusType.Warning));
                }
                else if (_isPDataRemote)
                {
                    AddInlineStatus(new InlineStatusModel(Resources.PDataRemote_InlineWarning, InlineStatusType.Warning));
                }
                else if (_isSqlServerRemote)
                {
                    AddInlineStatus(new InlineStatusModel(Resources.SqlServerRemote_InlineWarning, InlineStatusType.Warning));
                }

                Logger.Info("Sidexis4 service password set successfully");
            }
            catch (Exception)
            {
                Logger.Debug("Failed to set the Sidexis4 service password!");

                // A step that failed or was cancelled after the services were stopped must not leave
                // them stopped, so the start takes no token: a cancelled one would skip every attempt.
                // A failed start is only logged, so the original exception still picks the message.
                if (servicesStopped)
                {
                    try
                    {
                        StartServices();
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e.ToLogString("Error occurred while starting the services again after the failed change!"));
                    }
                }

                // Rethrows the original exception, not one from the restart attempt, so
                // HandleException chooses the message from the step that failed.
                throw;
            }
        }

        /// <summary>
        /// Each mapped type yields the general error text, a space and a suffix. File-access and
        /// service start/stop failures get the dependent-action suffix; database and
        /// service-profile failures get the derived-password suffix. Any other type, including
        /// ServicePasswordChangeException and ScheduleTaskPasswordChangeException thrown in this
        /// class, goes to the base implementation.
        /// </summary>
        protected override string HandleException(Exception exception)
        {
            if (exception is ConfigurationFileAccessException)
            {
                return (((((((Resources.Password_ChangeErrorText) + (" ")) + (Resources.ServicePassword_ChangeError_DependentAction))))));
            }
            if (exception is DatabasePasswordChangeException)
            {
                return (((((((Resources.Password_ChangeErrorText) + (" ")) + (Resources.ServicePassword_ChangeError_DerivedPassword))))));
            }
            if (exception is ServiceOperationException)
            {
                return (((((((Resources.Password_ChangeErrorText) + (" ")) + (Resources.ServicePassword_ChangeError_DependentAction))))));
            }
            if (exception is ServiceProfilePasswordChangeException)
            {
                return (((((((Resources.Password_ChangeErrorText) + (" ")) + (Resources.ServicePassword_ChangeError_DerivedPassword))))));
            }

            return base.HandleException(exception);
        }

        /// <summary>
        /// Clears the stored sa password along with the base state, so a later change cannot reuse
        /// it without asking again.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            SaPassword = null;
        }

        /// <summary>
        /// The dialog receives ValidateSaPassword as its check for the entered value. The entered
        /// password is stored whatever the outcome, and a null dialog result counts as false
        /// through GetValueOrDefault.
        /// </summary>
        protected override bool SatisfyRequirements()
        {
            var dialogData = new PasswordDialogData(Resources.SaPasswordRequest_DialogHeader.ToUpper(), Resources.SaPasswordRequest_DialogInfo, null, Resources.SaPasswordRequest_DialogRequest, new VelnoLin.Shell.Contracts.Dialog.Option(Resources.OptionOK), new VelnoLin.Shell.Contracts.Dialog.Option(Resources.OptionCancel), null, null, ValidateSaPassword);

            var result = DialogService.ShowPasswordDialog(dialogData);
            SaPassword = dialogData.EnteredPassword;
            return result.GetValueOrDefault();
        }

        /// <summary>
        /// Base validation runs first; then the new password is checked against the Windows policy
        /// for the sidexis4service user, and the success message is logged only if that check
        /// returns normally.
        /// </summary>
        protected override void Validate()
        {
            base.Validate();

            //validate windows user Password
            PolicyHelper.ValidatePasswordForWindowsUser("sidexis4service", Password);
            Logger.Debug("sidexis4service user Password validated successfully");
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Makes a backup copy of one configuration file with retries. Cancellation passes through
        /// unchanged, and any other final failure becomes ConfigurationFileAccessException, which
        /// HandleException maps to the dependent-action message.
        /// </summary>
        private static void BackupConfigFile(string configFileName, CancellationToken cancellationToken = default)
        {
            try
            {
                RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, () =>
                {
                    VelnoLin.Infrastructure.DatabaseManagement.FileBackupHelper.BackupFile(configFileName);
                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ConfigurationFileAccessException(($"Failed to backup the configuration file {configFileName}"), e);
            }
        }

        /// <summary>
        /// Loads the media share configuration and reads uncPath and secUncPath from the first
        /// RepositoryRoot element. It reports remote when either path is not local; for example, a
        /// local uncPath with a non-local secUncPath still returns true. A missing file, element or
        /// attribute throws, and CanSetPassword turns that into a disabled edit.
        /// </summary>
        private static bool CheckPDataIsRemote()
        {
            var pdataConfigFilePath = ConfigHelper.GetMediaShareConfigFilePath();

            string remoteRepositoryPath = null, remoteSecRepositoryPath = null;

            var doc = new XmlDocument();
            doc.Load(pdataConfigFilePath);

            var elements = doc.GetElementsByTagName("RepositoryRoot");
            remoteRepositoryPath = elements[0].Attributes.GetNamedItem("uncPath").InnerText;
            remoteSecRepositoryPath = elements[0].Attributes.GetNamedItem("secUncPath").InnerText;

            return !LocalPathInfoProvider.PathIsLocal(remoteRepositoryPath, true)
                || !LocalPathInfoProvider.PathIsLocal(remoteSecRepositoryPath, true);
        }

        /// <summary>
        /// Removes the backup made by BackupConfigFile; it follows the same retry and exception
        /// wrapping as the other file helpers.
        /// </summary>
        private static void DeleteBackupConfigFile(string configFileName, CancellationToken cancellationToken = default)
        {
            try
            {
                RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, () =>
                {
                    VelnoLin.Infrastructure.DatabaseManagement.FileBackupHelper.DeleteBackupFile(configFileName);
                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ConfigurationFileAccessException(($"Failed to delete the backup of the configuration file " + configFileName), e);
            }
        }

        /// <summary>
        /// Throws a plain Exception when the local user is missing. SetWindowsUserPassword calls
        /// this outside its try, so that exception reaches HandleException unwrapped and gets the
        /// base message.
        /// </summary>
        private static DirectoryEntry GetSidexis4ServiceUser()
        {
            var userEntry = WindowsUserManager.GetLocalWindowsUserOrDefault("sidexis4service");

            if (userEntry == null)
            {
                throw new Exception("Could not find a corresponding windows user for sidexis4service!");
            }

            return userEntry;
        }

        /// <summary>
        /// Puts back the copy made by BackupConfigFile; a final failure is wrapped in
        /// ConfigurationFileAccessException, which DoSetPassword only logs during its rollback.
        /// </summary>
        private static void RestoreConfigFile(string configFileName, CancellationToken cancellationToken = default)
        {
            try
            {
                RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, () =>
                {
                    VelnoLin.Infrastructure.DatabaseManagement.FileBackupHelper.RollbackFile(configFileName);
                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ConfigurationFileAccessException(($"Failed to restore the configuration file " + configFileName), e);
            }
        }

        /// <summary>
        /// Passes the server from the default configuration to PathIsLocal; an exception from
        /// reading the configuration reaches CanSetPassword, which blocks editing.
        /// </summary>
        private bool CheckSqlServerIsRemote()
        {
            return LocalPathInfoProvider.PathIsLocal(_databaseDescriptorManager.GetFromDefaultConfig().Server, false) == false;
        }

        /// <summary>
        /// Sets sidexis4service with the new password as the logon of the RkbServiceName service,
        /// when it is installed, and then of SidexisRestService, when it is installed. Both are set
        /// in one retry body, so a retry after a SidexisRestService failure reconfigures the first
        /// service again. A missing SidexisRestService ends the attempt as a success.
        /// </summary>
        private void ChangeServicesStartupProfilePassword(string password, CancellationToken cancellationToken = default)
        {
            try
            {
                RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, () =>
                {
                    // Success is judged by the out error text: any non-blank text counts as
                    // failure and throws, which makes RetryHandler try again.
                    string error = null, restServiceError = null;

                    if (ServiceHandler.DoesWindowsServiceExist(StaticResources.RkbServiceName))
                    {
                        ServiceHandler.ConfigureServiceLogonUser(StaticResources.RkbServiceName, "sidexis4service", password, out error);

                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            throw new Exception($"Could not change the password of the logon user of the windows service {StaticResources.RkbServiceName}. Error: {error}");
                        }

                        Logger.Debug($"The password of the logon user of the windows service {StaticResources.RkbServiceName} changed successfully.");
                    }

                    if (!ServiceHandler.DoesWindowsServiceExist("SidexisRestService"))
                    {
                        return;
                    }

                    ServiceHandler.ConfigureServiceLogonUser("SidexisRestService", "sidexis4service", password, out restServiceError);

                    if (!string.IsNullOrWhiteSpace(restServiceError))
                    {
                        throw new Exception($"Could not change the password of the logon user of the windows service SidexisRestService. Error: {restServiceError}");
                    }

                    Logger.Debug($"The password of the logon user of the windows service SidexisRestService changed successfully.");

                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The final failure is wrapped in ServiceProfilePasswordChangeException, which
                // HandleException maps to the derived-password message.
                Logger.Debug($"Error occurred while trying to change the password of the services' startup profile. Error: {ex.Message}");
                throw new ServiceProfilePasswordChangeException("Failed to set the passwords of the services' startup profiles!", ex);
            }
        }

        /// <summary>
        /// Checks once, outside the retry, whether the task exists, and returns quietly when it
        /// does not; only the password change is retried. An error in the existence check itself is
        /// not retried and is wrapped like a change failure.
        /// </summary>
        private void ChangeWindowsScheduleTaskProfilePassword(string taskName, string password, CancellationToken cancellationToken = default)
        {
            try
            {
                var taskSchedulerHandler = new TaskSchedulerHandler();

                // The same error variable is later overwritten by each change attempt in the retry
                // body, so the check after the change sees only that attempt's result.
                var taskExists = taskSchedulerHandler.TaskExists(taskName, out var error);

                if (!string.IsNullOrWhiteSpace(error))
                {
                    throw new Exception($"Could not check if scheduled task {taskName} exists. Error: {error}");
                }

                if (!taskExists)
                {
                    return;
                }

                RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, () =>
                {
                    taskSchedulerHandler.ChangeTaskPassword(taskName, "sidexis4service", password, out error);

                    if (string.IsNullOrWhiteSpace(error))
                    {
                        Logger.Debug($"The password of the logon user of the scheduled task {taskName} changed successfully.");

                        return;
                    }

                    throw new Exception($"Could not change the password of the logon user of the scheduled task {taskName}. Error: {error}");

                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Debug($"Error occurred while trying to change the password of the scheduled task {taskName}. Error: {ex.Message}");
                // This exception type has no mapping in HandleException, so its message comes from
                // the base class.
                throw new ScheduleTaskPasswordChangeException($"Failed to set the password of the scheduled task {taskName}!", ex);
            }
        }

        /// <summary>
        /// Updates three fixed tasks in order; missing tasks are skipped, and the first failure
        /// stops the remaining ones.
        /// </summary>
        private void ChangeWindowsScheduleTasksProfilePassword(string password, CancellationToken cancellationToken = default)
        {
            ChangeWindowsScheduleTaskProfilePassword("SIDEXIS 4 Database Backup", password, cancellationToken);

            // database cleanup task
            ChangeWindowsScheduleTaskProfilePassword("SIDEXIS 4 Database Cleanup", password, cancellationToken);

            ChangeWindowsScheduleTaskProfilePassword("SIDEXIS 4 Database Maintenance", password, cancellationToken);
        }

        /// <summary>
        /// S4DbService gets the new password as entered, while S4DbAdmin and S4DbUser each get
        /// their own salted hash string of it. The very same hash values are then written to the
        /// configuration files, S4DbUser's to the default file and S4DbAdmin's to the admin file,
        /// so each file matches its database user.
        /// </summary>
        private void SetInternalDatabasePasswords(ServerConnection connection, string password, CancellationToken cancellationToken = default)
        {
            var s4DbService = ("S4DbService", password);
            SetPasswordForDbUser(connection, s4DbService.Item1, s4DbService.Item2, cancellationToken);

            (string Name, string Password) s4DbAdmin = ("S4DbAdmin", PasswordHasher.CreateSaltedHashString(password));
            SetPasswordForDbUser(connection, s4DbAdmin.Name, s4DbAdmin.Password, cancellationToken);

            (string Name, string Password) s4DbUser = ("S4DbUser", PasswordHasher.CreateSaltedHashString(password));
            SetPasswordForDbUser(connection, s4DbUser.Name, s4DbUser.Password, cancellationToken);

            // Runs only after all three database changes succeed, since any failure before it
            // throws; the files are then left untouched.
            UpdateConfigurationFiles();

            // change password of users in configuration file too
            void UpdateConfigurationFiles()
            {
                SetPasswordInConfigurationFile(_databaseDescriptorManager.ConfigurationLocator.GetDefaultConfigFilePath(), s4DbUser.Password, cancellationToken);
                SetPasswordInConfigurationFile(_databaseDescriptorManager.ConfigurationLocator.GetAdminConfigFilePath(), s4DbAdmin.Password, cancellationToken);
            }
        }

        /// <summary>
        /// Retries the SQL password change for one user; cancellation passes through, and any other
        /// final failure becomes DatabasePasswordChangeException naming that user.
        /// </summary>
        private void SetPasswordForDbUser(ServerConnection connection, string userName, string password, CancellationToken cancellationToken = default)
        {
            void AddDbCredentials()
            {
                Logger.Debug($"Setting password of the database user {userName}");

                try
                {
                    RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor,
                        () => DbHelper.SetSqlUserPassword(connection, userName, password), cancellationToken);

                    Logger.Debug($"Password of the database user {userName} set successfully");
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new DatabasePasswordChangeException($"Failed to set the password of the database user {userName} after several retries", ex);
                }
            }

            AddDbCredentials();
        }

        /// <summary>
        /// Each retry reloads the descriptor from the file, replaces its password only when it does
        /// not use integrated security, and saves it back. With integrated security the file is
        /// saved without a password change.
        /// </summary>
        private void SetPasswordInConfigurationFile(string configFilePath, string password, CancellationToken cancellationToken = default)
        {
            void ReplacePasswordInFile()
            {
                void doAction()
                {
                    var descriptor = _databaseDescriptorManager.GetFromConfig(configFilePath);

                    if (!descriptor.UseIntegratedSecurity)
                    {
                        descriptor.Password = password;
                    }

                    _databaseDescriptorManager.SaveToConfig(descriptor, configFilePath);
                }

                Logger.Debug($"Setting password in {configFilePath}");

                try
                {
                    RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, doAction, cancellationToken);
                    Logger.Debug($"Password set successfully in {configFilePath}");
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new ConfigurationFileAccessException($"Failed to set the password in {configFilePath}", e);
                }
            }

            ReplacePasswordInFile();
        }

        /// <summary>
        /// The user is looked up once before the retry loop, so only the password assignment is
        /// retried; its final failure becomes ServicePasswordChangeException.
        /// </summary>
        private void SetWindowsUserPassword(string password, CancellationToken cancellationToken = default)
        {
            var s4ServiceUser = GetSidexis4ServiceUser();

            try
            {
                RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, () =>
                {
                    WindowsUserManager.SetPasswordOfWindowsUser(s4ServiceUser, password);
                    Logger.Debug("Password of the windows user sidexis4service changed");
                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ServicePasswordChangeException("Failed to set the password of the windows user sidexis4service after several retries!", ex);
            }
        }

        /// <summary>
        /// Starts SidexisRestService first, then the RkbServiceName service if it is installed,
        /// which is the reverse of the order in StopServices. SidexisRestService is started without
        /// an existence check. Each start counts as successful only with no error text and the
        /// service reported as running. The individual start calls get CancellationToken.None; the
        /// caller's token is passed only to RetryHandler.
        /// </summary>
        private void StartServices(CancellationToken cancellationToken = default)
        {
            try
            {
                RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, () =>
                {
                    string error = null, restServiceError = null;

                    ServiceHandler.StartService("SidexisRestService", StaticResources.StartStopServiceTimeout, CancellationToken.None, out restServiceError);

                    if (!string.IsNullOrWhiteSpace(restServiceError) || !ServiceHandler.IsWindowsServiceRunning("SidexisRestService"))
                    {
                        // Thrown inside the retry body and, once retries run out, wrapped again by
                        // the outer catch in another ServiceOperationException, which
                        // HandleException maps to the dependent-action message.
                        throw new ServiceOperationException($"Could not start windows service SidexisRestService. Error: {restServiceError}");
                    }

                    Logger.Debug("Service SidexisRestService started");

                    if (!ServiceHandler.DoesWindowsServiceExist(StaticResources.RkbServiceName))
                    {
                        return;
                    }

                    ServiceHandler.StartService(StaticResources.RkbServiceName, StaticResources.StartStopServiceTimeout, CancellationToken.None, out error);

                    if (!string.IsNullOrWhiteSpace(error) || !ServiceHandler.IsWindowsServiceRunning(StaticResources.RkbServiceName))
                    {
                        throw new ServiceOperationException($"Could not start windows service {StaticResources.RkbServiceName}. Error: {error}");
                    }

                    Logger.Debug($"Service {StaticResources.RkbServiceName} started");

                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ServiceOperationException($"Failed to start SidexisRestService and {StaticResources.RkbServiceName} windows services after several retries!", ex);
            }
        }

        /// <summary>
        /// Stops the RkbServiceName service first when it is installed, then SidexisRestService. A
        /// stop succeeds only with no error text and the service no longer running; otherwise the
        /// attempt throws and is retried.
        /// </summary>
        private void StopServices(CancellationToken cancellationToken = default)
        {
            try
            {
                RetryHandler.Retry(StaticResources.NumberOfRetryAttempts, StaticResources.RetryAttemptsDelay, StaticResources.RetryAttemptsDelayFactor, () =>
                {
                    string error = null, restServiceError = null;

                    if (ServiceHandler.DoesWindowsServiceExist(StaticResources.RkbServiceName))
                    {
                        ServiceHandler.StopService(StaticResources.RkbServiceName, StaticResources.StartStopServiceTimeout, CancellationToken.None, out error);

                        if (!string.IsNullOrWhiteSpace(error) || ServiceHandler.IsWindowsServiceRunning(StaticResources.RkbServiceName))
                        {
                            throw new Exception($"Could not stop windows service {StaticResources.RkbServiceName}. Error: {error}");
                        }

                        Logger.Debug($"Windows service {StaticResources.RkbServiceName} stopped");
                    }

                    ServiceHandler.StopService("SidexisRestService", StaticResources.StartStopServiceTimeout, CancellationToken.None, out restServiceError);

                    if (!string.IsNullOrWhiteSpace(restServiceError) || ServiceHandler.IsWindowsServiceRunning("SidexisRestService"))
                    {
                        throw new Exception($"Could not stop windows service SidexisRestService. Error: {restServiceError}");
                    }

                    Logger.Debug($"Windows service SidexisRestService stopped");

                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ServiceOperationException($"Failed to stop SidexisRestService and {StaticResources.RkbServiceName} windows services after several retries!", ex);
            }
        }

        /// <summary>
        /// Stores both remote flags for later use. A PDATA check failure returns false immediately,
        /// skipping the SQL check; a SQL check failure only sets the result to false, keeping the
        /// PDATA flag already stored.
        /// </summary>
        private bool CanSetPassword()
        {
            var canSetPassword = true;

            try
            {
                _isPDataRemote = CheckPDataIsRemote();

                Logger.Info($"Remote PDATA: {_isPDataRemote}");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToLogString($"Could not detect if PDATA is local! Setting of {Resources.PasswordTitle_Service} will be blocked."));
                return false;
            }

            try
            {
                _isSqlServerRemote = CheckSqlServerIsRemote();

                Logger.Info($"Remote SQL Server: {_isSqlServerRemote}");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToLogString($"Could not detect if SQL Server is local! Setting of {Resources.PasswordTitle_Service} will be blocked."));
                canSetPassword = false;
            }

            return canSetPassword;
        }

        /// <summary>
        /// Used by the sa password dialog. It shows a wait cursor while opening a connection built
        /// from the admin configuration with the given password. It returns true when the
        /// connection opens; any exception is logged and the method returns false, the bool
        /// default. The cursor is disposed on every path.
        /// </summary>
        private bool ValidateSaPassword(string password)
        {
            var cursor = new OverrideCursor(Cursors.Wait);
            try
            {
                var connection = VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement.DbHelper.OpenConnection(
                    _databaseDescriptorManager.GetFromAdminConfig().AsSystemAdministrator(password).
                        BuildConnectionString());

                return true;
            }
            catch (Exception e)
            {
                Logger.Error("Failed to open connection with sa user!", e);
            }
            finally
            {
                cursor?.Dispose();
            }
            return default;
        }

        #endregion Private Methods
    }
}
