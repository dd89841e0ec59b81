/*
 * Brings an existing SQL Server database up to a target version by running SQL script files
 * against it. PopulateDatabaseAsync first confirms that the database exists and that the master
 * descriptor points at the expected instance. It then reads the current version from the
 * Configuration table, treating a missing table as "0.0". DatabaseUpgradeVersionGenerator supplies
 * the upgrade scripts between the current and target versions. Those scripts run first, when an
 * upgrade is needed, followed by the fixed preparation script. Each script is resolved under the
 * request's script folder and writes to its own log file, and the returned list holds status
 * messages plus one line per executed script.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Services.ProvisioningService.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class PopulateDatabaseOperations
    {
        /// <summary>
        /// The checks run in a fixed order before any script executes, so a missing database, a
        /// wrong instance or an unreadable version raises a ProvisioningException without running
        /// anything. Cancellation is tested between every step.
        /// </summary>
        public static async Task<IEnumerable<string>> PopulateDatabaseAsync(IPopulateDatabase request, CancellationToken cancellationToken)
        {
            List<string> updateLogs = null;
            List<string> preparationScripts = null;
            List<string> scriptsForExecution = null;
            List<string> userAssemblies = null;
            string databaseVersion = null;

            try
            {
                request.Assert();

                cancellationToken.ThrowIfCancellationRequested();

                scriptsForExecution = new List<string>();
                // The preparation script is appended after the upgrade scripts, so it still runs
                // when the database is already at the target version.
                preparationScripts = new List<string> { "UpdateMediaWorkspace.sql" };
                updateLogs = new List<string>();

                await CheckIfDatabaseExistsAsync(request, cancellationToken).ConfigureAwait(false);

                cancellationToken.ThrowIfCancellationRequested();

                await CheckForIsExpectedInstanceAsync(request.MasterDatabaseDescriptor, cancellationToken).ConfigureAwait(false);

                cancellationToken.ThrowIfCancellationRequested();

                // A database without a Configuration table comes back as "0.0", so a fresh
                // database is upgraded from the generator's starting point.
                databaseVersion = await CheckIfTableExistsAsync(request, cancellationToken).ConfigureAwait(false);

                cancellationToken.ThrowIfCancellationRequested();

                string targetDatabaseVersion = request.TargetVersion.DatabaseVersion;
                DatabaseUpgradeVersionGenerator databaseUpgradeVersionGenerator = new DatabaseUpgradeVersionGenerator(databaseVersion, targetDatabaseVersion);
                // The generator output is materialized once here, and its emptiness is tested
                // again after the scripts have run.
                userAssemblies = databaseUpgradeVersionGenerator.Generate().ToList();

                // The invariant-culture comparison is textual, so "1.2" and "1.20" count as
                // different versions and lead to an upgrade attempt.
                bool isUpToDate = string.Equals(databaseVersion, targetDatabaseVersion, StringComparison.InvariantCulture);

                // When the versions match, the generated upgrade scripts are left out and only a
                // log message is recorded, although they were still generated.
                if (isUpToDate)
                    updateLogs.Add("No database upgrade required. The database is up to date. Version: '" + databaseVersion + "'.");
                else
                    scriptsForExecution.AddRange(userAssemblies);

                scriptsForExecution.AddRange(preparationScripts);

                cancellationToken.ThrowIfCancellationRequested();

                IEnumerable<string> executedScripts = (await RunSqlScriptsAsync(request, scriptsForExecution, cancellationToken).ConfigureAwait(false)).ToArray();

                updateLogs.AddRange(executedScripts);

                // This check comes after execution. For example, with current "0.0", target "3.1"
                // and no generated scripts, UpdateMediaWorkspace.sql runs first and then this
                // exception is thrown.
                if (!isUpToDate && !userAssemblies.Any())
                    throw new ProvisioningException("Populating database failed. Unexpected database version found: '" + databaseVersion + "'.");

                return updateLogs;
            }
            finally
            {
                // The returned list has already been handed to the caller, so clearing these
                // locals does not affect the result.
                userAssemblies = null;
                preparationScripts = null;
                scriptsForExecution = null;
                databaseVersion = null;
                updateLogs = null;
            }
        }

        /// <summary>
        /// The request is passed as object and cast, so a value that is not IPopulateDatabase
        /// raises InvalidCastException. Existence is checked through the master descriptor, not the
        /// target database.
        /// </summary>
        private static async Task CheckIfDatabaseExistsAsync(object request, CancellationToken cancellationToken)
        {
            IPopulateDatabase populateDatabase = (IPopulateDatabase)request;

            bool databaseExists = await AsyncSqlServerDatabaseManagement.DoesDatabaseExistAsync(populateDatabase.MasterDatabaseDescriptor, populateDatabase.Database, cancellationToken).ConfigureAwait(false);

            if (!databaseExists)
                throw new ProvisioningException("Populating database failed. Database '" + populateDatabase.Database + "' does not exist.");
        }

        /// <summary>
        /// The version is read only when the Configuration table exists on the target database. The
        /// status request is keyed by the target version's package and version ids.
        /// </summary>
        private static async Task<string> CheckIfTableExistsAsync(object request, CancellationToken cancellationToken)
        {
            IPopulateDatabase populateDatabase = (IPopulateDatabase)request;
            string configurationTablename = "Configuration";

            bool tableExists = await AsyncSqlServerDatabaseManagement.DoesDatabaseTableExistAsync(populateDatabase.TargetDatabaseDescriptor, configurationTablename, cancellationToken).ConfigureAwait(false);
            string databaseVersion = "0.0";

            if (tableExists)
            {
                EnvironmentVerifier environmentVerifier = new EnvironmentVerifier();
                GetEnvironmentStatusDescriptorRequest environmentStatusDescriptorRequest = new GetEnvironmentStatusDescriptorRequest(populateDatabase.TargetVersion.PackageId, populateDatabase.TargetVersion.VersionId);
                Response<EnvironmentStatusDescriptor> response = environmentVerifier.GetEnvironmentStatusDescriptor(populateDatabase.TargetDatabaseDescriptor, environmentStatusDescriptorRequest);

                // A null response, a null result, an unsuccessful response and a blank version
                // each stop the run with a ProvisioningException instead of falling back to "0.0".
                if (response == null)
                    throw new ProvisioningException("Populating database failed. Configuration table found but retrieving environment status descriptor failed.");

                EnvironmentStatusDescriptor environmentStatusDescriptor = response.Result;

                if (environmentStatusDescriptor == null || !response.Succeeded)
                    throw new ProvisioningException("Populating database failed. Configuration table found but retrieving environment status descriptor failed.");

                if (string.IsNullOrWhiteSpace(environmentStatusDescriptor.DatabaseVersion))
                    throw new ProvisioningException("Populating database failed. Database version is empty!");

                databaseVersion = environmentStatusDescriptor.DatabaseVersion;
            }

            return databaseVersion;
        }

        /// <summary>
        /// Validates both paths, requires the script file to exist on disk and creates the log file
        /// before executing. The script runs through the master descriptor against the request's
        /// database on FullyQualifiedInstanceName, with output written to the log.
        /// </summary>
        private static async Task RunSqlScriptAsync(object request, object scriptFilePathAndName, object logFilePathAndName, CancellationToken cancellationToken)
        {
            IPopulateDatabase populateDatabase = (IPopulateDatabase)request;
            string scriptFilePathAndName1 = (string)scriptFilePathAndName;
            string logFilePathAndName1 = (string)logFilePathAndName;

            string errorMessage = null;

            try
            {
                Assertion.NotNullOrWhiteSpace(scriptFilePathAndName1, () => scriptFilePathAndName1);

                Assertion.NotNullOrWhiteSpace(logFilePathAndName1, () => logFilePathAndName1);

                cancellationToken.ThrowIfCancellationRequested();

                if (!File.Exists(scriptFilePathAndName1))
                    throw new ProvisioningException("Run sql script failed. Cannot find SQL script '" + scriptFilePathAndName1 + "'.");

                ILocationName logLocationName;

                // Path.Combine with a single argument returns it unchanged. Failure is taken from
                // either a false return or a non-blank error message.
                if (!LocationNameFactory.TryCreateValidLocationName(Path.Combine(logFilePathAndName1), false, out logLocationName, out errorMessage) || !string.IsNullOrWhiteSpace(errorMessage))
                    throw new ProvisioningException(string.Format("Run sql script failed. Unable to create log file '{0}'. {1}", logLocationName, errorMessage));

                cancellationToken.ThrowIfCancellationRequested();

                // The log file is created before execution, so a log location that cannot be
                // created stops the script from running at all.
                FileHandler.CreateFile(logLocationName, out errorMessage);

                if (!string.IsNullOrWhiteSpace(errorMessage))
                    throw new ProvisioningException(string.Format("Run sql script failed. Unable to create log file '{0}'. {1}", logLocationName, errorMessage));

                cancellationToken.ThrowIfCancellationRequested();

                await AsyncSqlServerDatabaseManagement.ExecuteSqlScriptAsync(populateDatabase.MasterDatabaseDescriptor, scriptFilePathAndName1, logLocationName.ToString(), populateDatabase.FullyQualifiedInstanceName, populateDatabase.Database, cancellationToken).ConfigureAwait(false);

                if (!string.IsNullOrWhiteSpace(errorMessage))
                    throw new ProvisioningException("Run sql script failed. Unable to execute SQL script. " + errorMessage);
            }
            finally
            {
                errorMessage = null;
            }
        }

        /// <summary>
        /// Runs the scripts one at a time in list order, awaiting each before the next. When a
        /// script throws, the loop stops, later scripts are skipped and no log lines are returned.
        /// </summary>
        private static async Task<IEnumerable<string>> RunSqlScriptsAsync(object request, IEnumerable<string> updateScriptList, CancellationToken cancellationToken)
        {
            IPopulateDatabase populateDatabase = (IPopulateDatabase)request;

            string scriptFilePathAndName;
            string logFilePathAndName;
            List<string> upgradeLogInfoList = null;

            try
            {
                upgradeLogInfoList = new List<string>();

                foreach (string updateScript in updateScriptList)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    scriptFilePathAndName = Path.Combine(populateDatabase.ScriptFilePath, updateScript);
                    // The log name comes from the script name without its extension, so
                    // "UpdateMediaWorkspace.sql" becomes
                    // "PopulateDatabaseStep_UpdateMediaWorkspace.log" in a fixed subfolder of the
                    // common application data folder. Scripts such as "A.sql" and "A.txt" would
                    // therefore share one log file.
                    logFilePathAndName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Evvovik\Log\VelnoLin.Business.Provisioning.ProvisioningSteps", string.Concat("PopulateDatabaseStep_", Path.GetFileNameWithoutExtension(updateScript), ".log"));

                    await RunSqlScriptAsync(populateDatabase, scriptFilePathAndName, logFilePathAndName, cancellationToken).ConfigureAwait(false);

                    // The message is added only after the script's await completes, so the list
                    // names only scripts that finished.
                    upgradeLogInfoList.Add(string.Concat("Database has been updated by applying script '", scriptFilePathAndName, "'. According Log was saved on ", logFilePathAndName, "."));

                    scriptFilePathAndName = null;
                    logFilePathAndName = null;
                }

                return upgradeLogInfoList;
            }
            finally
            {
                upgradeLogInfoList = null;
            }
        }

        /// <summary>
        /// Delegates the comparison to the descriptor and throws on a mismatch. The message shows
        /// server\actual next to server\expected to point at the wrong instance.
        /// </summary>
        private static async Task CheckForIsExpectedInstanceAsync(object masterDatabaseDescriptor, CancellationToken cancellationToken)
        {
            DatabaseDescriptor masterDescriptor = (DatabaseDescriptor)masterDatabaseDescriptor;
            (bool isExpectedInstance, string expectedInstanceName, int? databasePort, string server, string actualInstanceName) = await masterDescriptor.CheckForIsExpectedInstanceAsync(cancellationToken).ConfigureAwait(false);

            if (!isExpectedInstance)
                throw new ProvisioningException(string.Concat("Populating database failed. The specified master database descriptor '" + string.Format("{0}", masterDatabaseDescriptor) + "' " + "points on the '", server, @"\", actualInstanceName, "' instance. Expected instance '", server, @"\", expectedInstanceName, "'."));
        }
    }
}
