/*
 * Checks that a legacy SQL Server database is ready and, unless it already holds the table
 * TConfigRaw, runs a SQL script file against it. PopulateLegacyDatabase validates the request and
 * then runs the checks in a fixed order, all on one SqlServerDatabaseManagement instance: the
 * database exists, the master descriptor points at the expected instance, and the table is present
 * or absent. Each helper turns a non-empty out error message into a ProvisioningException, so
 * every failure reaches the caller as an exception rather than a return value. Only when the table
 * is missing are the script file, a log file and the script execution involved.
 */
using System;
using System.IO;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class PopulateLegacyDatabaseOperations
    {
        /// <summary>
        /// tableExists comes back true when the script was skipped because the table was already
        /// there, and false when the script ran; every failure throws instead of returning.
        /// </summary>
        public static void PopulateLegacyDatabase(IPopulateLegacyDatabase request, out bool tableExists, CancellationToken cancellationToken)
        {
            PopulateLegacyDatabaseValidation.Assert(request);

            // Cancellation is only checked between steps, so a cancel request does not interrupt a
            // check or the script run already in progress.
            cancellationToken.ThrowIfCancellationRequested();

            SqlServerDatabaseManagement databaseManagement = new SqlServerDatabaseManagement();

            // The database is checked first, so a missing database gets its own message rather
            // than surfacing as a failed table lookup.
            CheckIfDatabaseExists(request, databaseManagement);

            cancellationToken.ThrowIfCancellationRequested();

            TryCheckForIsExpectedInstance(request, databaseManagement);

            cancellationToken.ThrowIfCancellationRequested();

            // If TConfigRaw exists, the script is not run, so calling this step again on a
            // populated database changes nothing.
            tableExists = CheckIfTableExists(request, databaseManagement, "TConfigRaw");

            if (tableExists)
            {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();

            // The script's existence is checked before the log file is created, so a missing
            // script fails without creating the log.
            if (!File.Exists(request.ScriptFilePathAndName))
            {
                throw new ProvisioningException($"Populating legacy database failed. Cannot find SQL script '{request.ScriptFilePathAndName}'.");
            }

            LocalPathName logFile = CreateLogFile();

            ExecuteSqlScript(request, databaseManagement, logFile);
        }

        private static void CheckIfDatabaseExists(IPopulateLegacyDatabase request, SqlServerDatabaseManagement databaseManagement)
        {
            // A non-empty error message means the lookup itself failed, and the boolean result is
            // then ignored.
            var doesDatabaseExist = databaseManagement.DoesDatabaseExist(request.MasterDatabaseDescriptor, request.Database, out var errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new ProvisioningException ("Checking whether legacy database '" + request.Database + "' exists failed. " + errorMessage);
            }
            if (!doesDatabaseExist)
            {
                throw new ProvisioningException($"Populating legacy database failed. Legacy database '{request.Database}' does not exist.");
            }
        }

        private static bool CheckIfTableExists(IPopulateLegacyDatabase request, SqlServerDatabaseManagement databaseManagement, string tableName)
        {
            // The table is looked up through TargetDatabaseDescriptor, while the other checks use
            // MasterDatabaseDescriptor; a whitespace-only error message counts as no error here.
            var tableExists = databaseManagement.DoesDatabaseTableExist(request.TargetDatabaseDescriptor, tableName, out var errorMessage);
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                throw new ProvisioningException ("Checking whether table 'Configuration' exists in database '" + request.Database + "' failed. " + errorMessage);
            }

            return tableExists;
        }

        private static LocalPathName CreateLogFile()
        {
            LocalPathName logFile = new LocalPathName(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "Log", "VelnoLin.Business.Provisioning.ProvisioningSteps", "PopulateLegacyDatabaseStep.log"), isFolder: false);

            FileHandler.CreateFile(logFile, out string errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new ProvisioningException($"Populating legacy database failed. Unable to create log file '{logFile}'. {errorMessage}");
            }

            return logFile;
        }

        private static void ExecuteSqlScript(IPopulateLegacyDatabase request, SqlServerDatabaseManagement databaseManagement, LocalPathName logFile)
        {
            string errorMessage = null;
            // The script runs through the master descriptor, with the instance and database names
            // passed along and its output written to the log file path.
            databaseManagement.ExecuteSqlScript(request.MasterDatabaseDescriptor, request.ScriptFilePathAndName, logFile.ToString(), request.FullyQualifiedInstanceName, request.Database, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new ProvisioningException("Executing SQL script failed. " + errorMessage);
            }
        }

        private static void TryCheckForIsExpectedInstance(IPopulateLegacyDatabase request, SqlServerDatabaseManagement databaseManagement)
        {
            // rawErrorMessage reports that the check itself failed; the tuple's machine and
            // instance names are only used to describe a mismatch.
            var (isExpectedInstance, errorMessage, currentInstance, currentInstanceMachineName, currentInstanceInstanceName) =
                request.MasterDatabaseDescriptor.CheckForIsExpectedInstance(databaseManagement, out var rawErrorMessage);

            if (!string.IsNullOrWhiteSpace(rawErrorMessage))
            {
                throw new ProvisioningException(string.Format("Populating legacy database failed. Checking whether is expected instance '{0}' failed. {1}", request.MasterDatabaseDescriptor, rawErrorMessage));
            }

            // Only a matching instance returns; any mismatch throws with the machine and instance
            // that the descriptor actually resolves to.
            if (isExpectedInstance)
            {
                return;
            }

            throw new ProvisioningException
            (
                "Populating legacy database failed. " +
                string.Format("The specified master database descriptor '{0}' points on the '{1}\\{2}' instance. ", request.MasterDatabaseDescriptor, currentInstanceMachineName, currentInstanceInstanceName) +
                "Expected instance '" + currentInstanceMachineName + "\\" + errorMessage + "'."
            );
        }
    }
}
