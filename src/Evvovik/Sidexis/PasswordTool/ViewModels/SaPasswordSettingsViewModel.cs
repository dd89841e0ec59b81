/*
 * Lets the password tool change the SQL Server sa login's password. At construction it connects as
 * the current Windows user, using the admin configuration's connection details. It records the
 * server's major version and enables editing only if that user is a sysadmin. The overrides supply
 * the hooks the base view model uses: a yes/cancel confirmation with an extra warning for newer
 * servers, password validation for the user name sa, and the password change itself over a fresh
 * connection that is disconnected afterwards.
 */
using System;
using Microsoft.SqlServer.Management.Common;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.Galdedor.PasswordTool.ViewModels;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;
using Evvovik.Galdedor.PasswordTool.Extensions;
using Evvovik.Sidexis.PasswordTool.Properties;
using System.Linq;
using ExceptionExtensions = Evvovik.Galdedor.PasswordTool.Extensions.ExceptionExtensions;
using System.Threading;

namespace Evvovik.Sidexis.PasswordTool.ViewModels
{
    public class SaPasswordSettingsViewModel : PasswordSettingsViewModelBase
    {
        #region Constructors

        public SaPasswordSettingsViewModel(IDialogService dialogService, ILoggerService loggerService, IDatabaseDescriptorManager databaseDescriptorManager) : base(
            dialogService,
            loggerService,
            Resources.PasswordTitle_Sa)
        {
            // Assigned before the rights check below, because CanChangeSaDbPassword reads it;
            // without it that check would fail and editing would stay disabled.
            _databaseDescriptorManager = databaseDescriptorManager;
            Description = Resources.PasswordDescription_Sa;
            IsEditEnabled = CanChangeSaDbPassword();
        }
        #endregion

        #region Methods

        protected override bool AskForConfirmation()
        {
            var optionYes = new Option(Resources.OptionYes);
            var optionCancel = new Option(Resources.OptionCancel);

            var msg = string.Format(Resources.DialogQuestion, Resources.PasswordTitle_Sa);

            // Uses the version captured at construction, so 15 adds the warning and 12 does not;
            // if that check failed the field stays 0 and no warning is added.
            if (_majorServerVersion > 12)
            {
                msg = msg + Environment.NewLine + Environment.NewLine + Resources.SqlServerVersion_WarningText;
            }

            // The dialog result is compared by reference with optionYes, so only that exact
            // instance counts as consent and any other result returns false.
            var optionsDialogData = new OptionsDialogData(Resources.DialogTitle, msg, new[] { optionYes, optionCancel }.ToList(),
                VelnoLin.Fundamentals.UI.Controls.OptionsControl.OptionsIcon.Question);

            // ReSharper disable once PossibleUnintendedReferenceComparison
            return DialogService.ShowOptionsDialog(optionsDialogData) == optionYes;
        }

        protected override void DoSetPassword(CancellationToken cancellationToken = default(CancellationToken))
        {
            ServerConnection serverConnection = null;
            try
            {
                Logger.Info("Setting the database SA password");
                // Opens a new connection on each call rather than reusing the constructor's, and
                // the finally block disconnects it whether or not the change succeeds.
                serverConnection = DbHelper.OpenConnection(_databaseDescriptorManager.GetFromAdminConfig().AsCurrentWindowsUser().BuildConnectionString());
                DbHelper.SetSqlUserPassword(serverConnection, "sa", Password);
                Logger.Info("Database SA password set successfully");
            }
            catch (Exception)
            {
                // Logged only at debug level and rethrown unchanged, so the caller decides how to
                // report the failure.
                Logger.Debug("Failed to set the database SA password!");
                throw;
            }
            finally
            {
                serverConnection?.Disconnect();
            }
        }

        protected override bool SatisfyRequirements() => true;

        protected override void Validate()
        {
            // Base checks run first, then the policy check for sa; the success message is logged
            // only if neither throws.
            base.Validate();
            PolicyHelper.ValidatePasswordForWindowsUser("sa", Password);
            Logger.Debug("sa user password validated successfully");
        }

        #endregion

        #region Fields

        private int _majorServerVersion;
        private readonly IDatabaseDescriptorManager _databaseDescriptorManager;

        #endregion

        #region Methods

        private bool CanChangeSaDbPassword()
        {
            ServerConnection serverConnection = null;
            try
            {
                serverConnection = DbHelper.OpenConnection(_databaseDescriptorManager.GetFromAdminConfig().AsCurrentWindowsUser().BuildConnectionString());
                // Stored for AskForConfirmation's version warning before the sysadmin check runs.
                _majorServerVersion = serverConnection.ServerVersion.Major;
                return DbHelper.IsCurrentWindowsUserAnSqlSysAdmin(serverConnection);
            }
            catch (Exception ex)
            {
                // Any failure is logged and treated as lacking rights, so the constructor
                // completes with editing disabled instead of throwing.
                Logger.Error(ex.ToLogString("Error occurred while trying to ascertain current windows user rights on sql server!"));
                return false;
            }
            finally
            {
                serverConnection?.Disconnect();
            }
        }

        #endregion
    }
}
