/*
 * Restores a SQL Server database as a job-engine action step and reports the outcome as a
 * Response. Execute casts and validates the request, restores through SqlServerDatabaseManagement,
 * and for one specific database name runs an extra SQL script against the restored database
 * afterwards. Errors from either call come back through an out error message, and exceptions are
 * caught and turned into error responses.
 */
using System;
using System.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class DatabaseRestoreStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            // Declared outside the try so the catch block can pass whatever request was cast to
            // the error response; it stays null if the cast itself throws.
            DatabaseRestoreRequestExtended request = null;

            try
            {
                request = inputRequest.CastTo<DatabaseRestoreRequestExtended>();
                request.Assert();

                string errorMessage;

                var sqlServerDatabaseManagement = new SqlServerDatabaseManagement();
                var backupControlSet = new BackupControlSet(request.SourceDatabaseDescriptor, request.SourceLocation, request.TargetLocation, false);

                sqlServerDatabaseManagement.Restore(
                    request.MasterDatabaseDescriptor,
                    backupControlSet,
                    request.RestoreDatabaseName,
                    out errorMessage);

                // The script runs only after a successful restore of the database named
                // PDATA_SQLEXPRESS; errorMessage is reused, so the script's error, if any,
                // replaces the empty restore message.
                if (request.RestoreDatabaseName == "PDATA_SQLEXPRESS" && errorMessage.IsNullOrWhiteSpace())
                {
                    var removeLegacyTriggerScript = Path.Combine(request.PdataPath,
                                                           @"Provisioning\Database\RemoveLegacyTrigger.sql");

                    // The script's log goes under the machine-wide common application data folder.
                    var logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Evvovik\Log\VelnoLin.Business.Provisioning.ProvisioningSteps",
                        @"RemoveLegacyTrigger.log");

                    sqlServerDatabaseManagement.ExecuteSqlScript(
                        request.MasterDatabaseDescriptor,
                        removeLegacyTriggerScript,
                        logFile,
                        request.MasterDatabaseDescriptor.Server,
                        request.RestoreDatabaseName,
                        out errorMessage);
                }

                // Success means errorMessage is null or empty after the last call that ran.
                return string.IsNullOrEmpty(errorMessage) ?
                    new Response { Succeeded = true } :
                    Response.CreateErrorResponse(String.Format("Cannot restore database '{0}'. Error: {1}", request.RestoreDatabaseName, errorMessage));
            }
            catch (Exception e)
            {
                return Response.CreateErrorResponse(e, request, "Error on database restore step.");
            }
        }
    }
}
