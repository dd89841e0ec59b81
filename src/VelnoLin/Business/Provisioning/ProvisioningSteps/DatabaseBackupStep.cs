/*
 * Runs one database backup as a job-engine action step. The generic request is cast to a backup
 * request and handed to the backup operation, and the outcome is folded into a Response.
 * Exceptions from the cast or the backup become an error response instead of escaping Execute.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System;
using System.Threading;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Execute a database backup
    /// </summary>
    public class DatabaseBackupStep : IActionStep
    {
        /// <summary>
        /// Execute a database backup
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            // Declared outside the try so the catch can still pass it along, and it is still null
            // there if the cast itself threw.
            DatabaseBackupRequest request = null;
            Response response = null;

            try
            {
                request = inputRequest.CastTo<DatabaseBackupRequest>();

                TransferLocationDescriptor actualBackupPath = DatabaseBackupOperations.Backup(request, CancellationToken.None);

                response = new Response { Succeeded = true }.AppendInfo(request).AppendInfo($"Actual backup file path = '{actualBackupPath}'.");
            }
            catch(Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on database backup step.");
            }

            return response;
        }
    }
}
