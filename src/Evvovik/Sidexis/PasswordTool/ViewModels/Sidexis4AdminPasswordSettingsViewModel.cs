/*
 * A view model for setting the Sidexis4 administrator password. It asks the user to confirm with a
 * Yes/Cancel dialog and validates the password against a regex policy and a 255-character limit.
 * It then stores a Base64 salted hash in the database named by the default configuration. Its
 * overrides fill in the hooks of PasswordSettingsViewModelBase, which supplies Password, Logger
 * and DialogService.
 */
namespace Evvovik.Sidexis.PasswordTool.ViewModels
{
    using Microsoft.SqlServer.Management.Common;
    using VelnoLin.Fundamentals.Cryptography;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Shell.Contracts.Dialog;
    using Evvovik.Galdedor.PasswordTool.ViewModels;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
    using VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;
    using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
    using Evvovik.Sidexis.PasswordTool.Properties;
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Convert = System.Convert;

    public class Sidexis4AdminPasswordSettingsViewModel : PasswordSettingsViewModelBase
    {
        /// <summary>
        /// Used only to build the connection string from the default database configuration when
        /// the password is stored.
        /// </summary>
        private readonly IDatabaseDescriptorManager _databaseDescriptorManager;

        public Sidexis4AdminPasswordSettingsViewModel(IDialogService dialogService, ILoggerService loggerService, IDatabaseDescriptorManager databaseDescriptorManager)
            : base(dialogService, loggerService, Resources.PasswordTitle_Admin)
        {
            _databaseDescriptorManager = databaseDescriptorManager;
            Description = Resources.PasswordDescription_Admin;
            IsEditEnabled = true;
        }

        /// <summary>
        /// Shows a confirmation dialog and asks if the user wants to continue.
        /// </summary>
        protected override bool AskForConfirmation()
        {
            var optionYes = new Option(Resources.OptionYes);
            var optionCancel = new Option(Resources.OptionCancel);

            var promt = string.Format(Resources.DialogQuestion, PasswordTitle);
            OptionsDialogData dialogData = new OptionsDialogData(Resources.DialogTitle, promt,
                new[] { optionYes, optionCancel }.ToList(), VelnoLin.Fundamentals.UI.Controls.OptionsControl.OptionsIcon.Question);

            // Only picking the Yes option returns true; Cancel or any other dialog result returns
            // false.
            return DialogService.ShowOptionsDialog(dialogData) == optionYes;
        }

        /// <inheritdoc />
        protected override void DoSetPassword(CancellationToken cancellationToken = default)
        {
            // Starts as null so the finally block can skip Disconnect when opening the connection
            // throws.
            ServerConnection connection = null;
            try
            {
                Logger.Info("Setting the Sidexis4 administrator password");

                // The password is hashed before any connection is opened, so only the Base64 text
                // of the salted hash reaches the database handler.
                var passwordHash = Convert.ToBase64String(PasswordHasher.CreateSaltedHash(Password));

                connection = DbHelper.OpenConnection(_databaseDescriptorManager.GetFromDefaultConfig().BuildConnectionString());

                S4AdminUserPasswordHandler.SetPassword(connection, passwordHash);

                Logger.Info("Sidexis4 administrator password set successfully");
            }
            catch (Exception)
            {
                Logger.Debug("Failed to set the Sidexis4 administrator password!");
                // The bare throw keeps the original exception and stack trace for the caller after
                // logging.
                throw;
            }
            finally
            {
                connection?.Disconnect();
            }
        }

        /// <inheritdoc />
        protected override bool SatisfyRequirements() => true;

        /// <inheritdoc />
        protected override void Validate()
        {
            // call the base implementation first to check for general issues
            base.Validate();

            // check the password-policy
            if (!Regex.IsMatch(Password, PasswordPolicyHelper.ValidationPattern))
            {
                // Every mismatch with the policy pattern is reported with the too-short status,
                // whatever part of the pattern failed.
                throw new PasswordPolicyException(NET_API_STATUS.NERR_PasswordTooShort);
            }

            // the password cannot exceed 255 chars
            if (Password?.Length > 255)
            {
                // Runs only after the pattern check, so a 300-character password that matches the
                // pattern is rejected here.
                throw new PasswordPolicyException(NET_API_STATUS.NERR_PasswordTooLong);
            }

            Logger.Debug("Sidexis4 administrator password validated successfully");
        }
    }
}
