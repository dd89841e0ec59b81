/*
 * Checks whether a file is a usable SQL Server backup and returns an info object that is either
 * invalid with an error message or valid with a database name and optional warning. ValidateFast
 * confirms the file exists, reads its header through the analyzer, checks the signature and
 * compares the backup's internal version against the query's maximum. ValidateDeep hands the whole
 * check to VerifyBackupFile and maps the state it returns. Both paths end in ValidateDatabaseName,
 * and errorHelper turns every state into the message text.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.Provisioning.Operations
{
    public static class IsValidSqlServerBackupFileOperations
    {
        public static async Task<ISqlServerBackupFileValidationInfo> ValidateFast(IIsValidSqlServerBackupFile query, Func<BackupFileValidationState, string> errorHelper, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (!File.Exists(query.AbsoluteFilePath))
            {
                return SqlServerBackupFileValidationInfo.CreateInvalidInstance(errorHelper(BackupFileValidationState.FileNotFound));
            }

            var fileInfo = await new SqlServerBackupFileAnalyzer()
                .AnalyzeSqlServerBackupFileAsync(query.AbsoluteFilePath, cancellationToken)
                .ConfigureAwait(false);

            if (!fileInfo.IsSqlServerBackupFile())
            {
                return SqlServerBackupFileValidationInfo.CreateInvalidInstance(errorHelper(BackupFileValidationState.FileHasInvalidSignature));
            }

            var internalSqlServerVersion = fileInfo.InternalSqlServerVersion;
            var maxSqlServerVersion = query.MaxSqlServerVersion;

            // A backup newer than the allowed maximum falls through and is reported with the same
            // invalid-signature state as a file that is not a backup at all.
            if (internalSqlServerVersion <= maxSqlServerVersion)
            {
                // The resolved name is passed to the lambda as the valid instance's name, and the
                // warning is empty unless the header held no database name.
                return ValidateDatabaseName(fileInfo.DatabaseName, query.DefaultDatabaseName, errorHelper, out var warning)
                    .To(name => SqlServerBackupFileValidationInfo.CreateValidInstance(name, warning));
            }

            return SqlServerBackupFileValidationInfo.CreateInvalidInstance(errorHelper(BackupFileValidationState.FileHasInvalidSignature));
        }

        public static ISqlServerBackupFileValidationInfo ValidateDeep(IIsValidSqlServerBackupFileDeep query, Func<BackupFileValidationState, string> errorHelper, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var validationState = SqlServerDatabaseManagement.VerifyBackupFile(query.DatabaseDescriptor, query.AbsoluteFilePath, out var extractedDatabaseName, out var warning);
            switch (validationState)
            {
                case BackupFileValidationState.SybaseProxyBackupFile:
                    // A Sybase proxy backup is rejected with the state's message, followed by a
                    // newline and the warning text that VerifyBackupFile produced.
                    return SqlServerBackupFileValidationInfo.CreateInvalidInstance(errorHelper(validationState) + "\n" + warning);
                case BackupFileValidationState.OkayFoundDatabaseName:
                    return ValidateDatabaseName(extractedDatabaseName, query.DefaultDatabaseName, errorHelper, out var validationWarning)
                        .To(name => SqlServerBackupFileValidationInfo.CreateValidInstance(name, validationWarning));
                // Any other state, including a missing file or a failed verification, becomes an
                // invalid result carrying that state's own message.
                default:
                    return SqlServerBackupFileValidationInfo.CreateInvalidInstance(errorHelper(validationState));
            }
        }

        /// <summary>
        /// Falls back to the default name when none was extracted; for example, an empty extracted
        /// name with a default of "Main" returns "Main" plus the could-not-find-name message as the
        /// warning, while "Sales" returns "Sales" with an empty warning.
        /// </summary>
        private static string ValidateDatabaseName(string extractedDatabaseName, string defaultDatabaseName, Func<BackupFileValidationState, string> errorHelper, out string warning)
        {
            if (extractedDatabaseName.IsNullOrEmpty())
            {
                warning = errorHelper(BackupFileValidationState.OkayCouldNotFindDatabaseName);
                return defaultDatabaseName;
            }

            warning = string.Empty;
            return extractedDatabaseName;
        }
    }
}
