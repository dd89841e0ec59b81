/*
 * Decides whether the application may start by checking the culture calendar, reading the target
 * package and database version, and asking the provisioning service to verify this machine against
 * them. VerifyEnvironment drives everything. It fails fast on a non-Gregorian calendar and returns
 * success at once in lax mode. Otherwise it repeats the service check while CommunicationException
 * is thrown, until the configured retry period runs out. A failed check may launch the client
 * provisioning wizard and wait for it to exit, while a passed check also asks for the migration
 * status. Every outcome is returned as an EnvironmentVerificationResult rather than thrown.
 */
using System;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Presentation.Provisioning.Configuration;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Provisioning
{
    /// <summary>
    /// Checks the target environment before the application goes on.
    /// </summary>
    public class EnvironmentGuard
    {
        /// <summary>
        /// Service for the environment checking task.
        /// </summary>
        private readonly IProvisioningService _service;

        /// <summary>
        /// Logging instance.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Environment guard settings.
        /// </summary>
        private readonly EnvironmentGuardSettings _environmentGuardSettings;

        /// <summary>
        /// Maximum period for retrying to reach the provisioning service.
        /// </summary>
        private static readonly TimeSpan MaximumWaitPeriod = TimeSpan.FromSeconds(GuardSettingsSection.Settings.RetryPeriodInSeconds);

        /// <summary>
        /// Default to 3 seconds.
        /// </summary>
        private static readonly TimeSpan MinimumRetryCycleTime = TimeSpan.FromSeconds(3);


        /// <summary>
        /// The logger is taken from the shared LoggerService using the runtime type, so a subclass
        /// logs under its own name.
        /// </summary>
        public EnvironmentGuard(IProvisioningService service, EnvironmentGuardSettings environmentGuardSettings)
        {
            _service = service;
            _environmentGuardSettings = environmentGuardSettings;
            _logger = LoggerService.GetInstance().GetLogger(GetType());
        }

        /// <summary>
        /// Main entry point for the environment checking.
        /// </summary>
        /// <returns>Result of the verification.</returns>
        public EnvironmentVerificationResult VerifyEnvironment()
        {
            // The calendar check runs before the lax check, so lax mode does not bypass it; a
            // culture using HijriCalendar, for example, fails here with that type name in the
            // reason.
            var providedCalendar = CultureInfo.CurrentCulture.Calendar;

            if (providedCalendar is GregorianCalendar == false)
            {
                string reason = string.Format(BasicResources.EnvironmentCalendarError, providedCalendar.GetType().Name);
                return new EnvironmentVerificationResult(false, reason);
            }

            if (_environmentGuardSettings.DoLaxCheck)
            {
                _logger.InfoFormat("Lax check activated - skipping checks.");
                return new EnvironmentVerificationResult(true, string.Empty);
            }

            _logger.InfoFormat("Starting to check the environment. FENTERIX role: '{0}'.", RestRoleProvider.Role);
            // Settings that cannot be read come back as null and end the check with a general
            // error; unlike a service outage, this is not retried.
            TargetVersionSettings targetVersionSettings = GetTargetVersionSettings();
            if (targetVersionSettings == null)
            {
                return new EnvironmentVerificationResult(false, BasicResources.EnvironmentError);
            }

            var start = DateTime.Now;
            // MaximumWaitPeriod is read from GuardSettingsSection once, when the type is
            // initialized. The condition is tested only before each attempt, so the last attempt
            // can end after the period. With a period of 10 seconds and calls that fail at once,
            // attempts start near 0, 3, 6 and 9 seconds, then the network error is returned.
            while (DateTime.Now - start < MaximumWaitPeriod)
            {
                var now = DateTime.Now;
                try
                {
                    bool clientProvisioningRequired;

                    // A false result is final; only CommunicationException leads to another
                    // attempt.
                    if (AssertLongRunningConditions(targetVersionSettings, out clientProvisioningRequired) == false)
                    {
                        // When the error code asks for client provisioning, the wizard has already
                        // run and closed by now, yet the result is still a failure.
                        string reason = clientProvisioningRequired
                                            ? BasicResources.CompleteClientProvisioningFirst
                                            : BasicResources.EnvironmentError;
                        return new EnvironmentVerificationResult(false, reason);
                    }

                    _logger.InfoFormat("Finished checking of the environment. No errors detected.");

                    // Runs only after verification passed; a CommunicationException here also
                    // lands in the retry handler, so the verification is repeated as well.
                    var status = TryGetMigrationStatus(targetVersionSettings);

                    // Any status other than the enum's default (zero) value counts as pending; a
                    // null status from a skipped or failed lookup leaves migrationPending null,
                    // meaning unknown.
                    bool? migrationPending = status.HasValue
                                                 ? status.Value != default(MigrationStatus)
                                                 : default(bool?);

                    return new EnvironmentVerificationResult(true, string.Empty, migrationPending);
                }
                catch (CommunicationException)
                {
                    _logger.Info("Provisioning Service is not available. Retrying...");

                    // A call that fails after 1 second leads to a 2 second sleep, keeping attempts
                    // at least 3 seconds apart; a call that took 3 seconds or more retries
                    // immediately.
                    var elapsed = DateTime.Now - now;
                    if (elapsed < MinimumRetryCycleTime)
                    {
                        Thread.Sleep(MinimumRetryCycleTime - elapsed);
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception, including one from launching the wizard, is logged and
                    // ends the check without retrying.
                    _logger.Error("Error on checking the environment.", ex);
                    return new EnvironmentVerificationResult(false, BasicResources.EnvironmentError);
                }
            }

            // Reached only when every attempt within the wait period threw CommunicationException.
            return new EnvironmentVerificationResult(false, BasicResources.NetworkExceptionOccured);
        }

        /// <summary>
        /// Gets the target version settings.
        /// </summary>
        /// <returns>The target version settings, or null if they cannot be read.</returns>
        private TargetVersionSettings GetTargetVersionSettings()
        {
            try
            {
                // The provider is created on each call and described in the log before it is read,
                // so its description is logged even when reading fails.
                var targetVersionSettingsProvider = new TargetVersionSettingsProvider();
                _logger.Info(targetVersionSettingsProvider.ToLogMessage());

                return targetVersionSettingsProvider.GetSettings();
            }
            catch (Exception ex)
            {
                _logger.Error("Error on getting the target version settings.", ex);
                return null;
            }
        }

        /// <summary>
        /// Verifies the environment. Checks version and schema integrity.
        /// </summary>
        /// <param name="targetVersionSettings">Target version settings.</param>
        /// <param name="clientProvisioningRequired">Set if the client provisioning has to be completed first.</param>
        /// <returns>True if the environment is valid, false otherwise.</returns>
        private bool AssertLongRunningConditions(TargetVersionSettings targetVersionSettings, out bool clientProvisioningRequired)
        {
            clientProvisioningRequired = false;
            if (_environmentGuardSettings.IsInProvisioningMode)
            {
                _logger.InfoFormat("Environment Guard is running in provisioning mode.");
            }

            // The machine name and provisioning mode go to the service in the request; a
            // CommunicationException from this call rises to the retry loop in VerifyEnvironment.
            var output = _service.Verify(new EnvironmentVerificationRequest(targetVersionSettings.PackageId, targetVersionSettings.VersionId, targetVersionSettings.DatabaseVersion, Environment.MachineName, _environmentGuardSettings.IsInProvisioningMode));
            _logger.InfoFormat("Environment valid: '{0}'.", output.Result);
            // Hints are logged only for an invalid result, one "'category' - 'message'." entry per
            // hint, joined by semicolons.
            if (output.Result == false)
            {
                var reasons = output.Hints.Select(x => "'" + x.Category + "' - '" + x.Message + "'.").ToList();
                _logger.InfoFormat("Environment reason: '" + string.Join(";", reasons) + ".'");
            }

            // Both flags must hold: Succeeded says the call itself worked, Result says the
            // environment is valid.
            if (output.Succeeded && output.Result)
            {
                return true;
            }

            // Decided from the response's error descriptor; any other failure returns false
            // without starting the wizard.
            clientProvisioningRequired = NeedToStartProvisioning(output);

            if (clientProvisioningRequired)
            {
                // Blocks until the wizard process exits because of WaitForExit, so the guard
                // returns only after the user has finished or closed it.
                StartProvisioningWizard();
            }

            return false;
        }

        /// <summary>
        /// Tries to get the migration status.
        /// </summary>
        /// <param name="targetVersionSettings"></param>
        /// <returns>The migration status of the environment. Null if it cannot be determined.</returns>
        private MigrationStatus? TryGetMigrationStatus(TargetVersionSettings targetVersionSettings)
        {
            // Each of these modes skips the lookup and returns null, which VerifyEnvironment
            // reports as an unknown pending state.
            if (_environmentGuardSettings.IsInProvisioningMode)
            {
                _logger.InfoFormat("Environment Guard is running in provisioning mode, skipping migration status gathering.");
                return null;
            }

            if (_environmentGuardSettings.IsInSilentMode)
            {
                _logger.InfoFormat("Environment Guard is running in silent mode, skipping migration status gathering.");
                return null;
            }

            if (_environmentGuardSettings.DoLaxCheck)
            {
                _logger.InfoFormat("Environment Guard is running in lax guard mode, skipping migration status gathering.");
                return null;
            }

            // Only the package and version are sent here; the database version and machine name
            // are not part of this request.
            var status = _service.GetEnvironmentStatusDescriptor(new GetEnvironmentStatusDescriptorRequest(targetVersionSettings.PackageId, targetVersionSettings.VersionId));

            _logger.InfoFormat("Migration status check result was: '{0}'.", status.Succeeded);
            // A failed lookup is logged with its hints and treated as unknown, so it never fails
            // the verification.
            if (status.Succeeded == false)
            {
                var reasons = status.Hints.Select(x => "'" + x.Category + "' - '" + x.Message + "'.").ToList();
                _logger.InfoFormat("Migration status check reason: '" + string.Join(";", reasons) + ".'");
                return null;
            }

            return status.Result.MigrationStatus;
        }

        /// <summary>
        /// Starts the client provisioning wizard.
        /// </summary>
        private void StartProvisioningWizard()
        {
            // The wizard path is built below the application's base directory, under Installation
            // and Provisioning.
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Installation", "Provisioning", "ClientProvisioningWizard.exe");
            string result = null;
            // A non-empty result string is taken as the failure message; it is only logged, so the
            // caller still returns its failure result.
            ProcessHandler.StartProcessAndForget(path, string.Empty, null, ProcessHandler.Options.WaitForExit, out result);

            if (string.IsNullOrEmpty(result) == false)
            {
                _logger.ErrorFormat("Could not start the Client Provisioning Wizard '{0}'. {1}", path, result);
            }
        }

        /// <summary>
        /// Checks whether the client provisioning has to be completed first.
        /// </summary>
        /// <param name="response">Response of the environment verification.</param>
        /// <returns>True if the client provisioning has to be started.</returns>
        private static bool NeedToStartProvisioning(Response<bool> response)
        {
            // True when the verifier component reports that the client provisioning wizard must be
            // completed first, or when the error code reports an unacceptable client provisioning
            // status.
            return response.ErrorDescriptor.ComponentCode == ServicesProvisioningBusinessComponentCode.EnvironmentVerifier && response.ErrorDescriptor.ErrorCode == EnvironmentVerifierErrorCode.CompleteClientProvisioningWizardFirst || (response.ErrorDescriptor.ErrorCode == EnvironmentVerifierErrorCode.UnacceptableClientProvisioningStatus);
        }
    }
}
