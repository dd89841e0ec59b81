/*
 * Checks, as a job-engine action step, whether a SQL Server login has an expected server role.
 * Execute first confirms that the connecting account itself is a sysadmin, then skips the lookup
 * if the user to check is empty or is that same account, and otherwise asks
 * SqlServerDatabaseManagement about the named user. Failures and exceptions come back as an error
 * Response rather than being thrown.
 */
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using System;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class DatabaseServerRoleCheckerStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            // Kept outside the try so the catch can include the request in its error response;
            // null if the cast fails.
            DatabaseServerRoleCheckerRequest request = null;

            try
            {
                request = inputRequest.CastTo<DatabaseServerRoleCheckerRequest>();
                request.Assert();

                var databaseDescriptor = request.MasterDatabaseDescriptor;

                var sqlServerDatabaseManagement = new SqlServerDatabaseManagement();
                string errorMessage;

                // This first call checks the connection's own account for SysAdmin, whatever role
                // the request expects; the step does not go on without it.
                var hasSysAdminRole = sqlServerDatabaseManagement.DoesUserHaveSqlServerRole(databaseDescriptor, Infrastructure.DatabaseManagement.Contracts.SqlServerRoleDescriptor.SysAdmin, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return Response.CreateErrorResponse(string.Format("Cannot check database server role: {0}. Database descriptor: {1}. {2}", request.ExpectedSqlServerRole, request.MasterDatabaseDescriptor, errorMessage));
                }

                if (!hasSysAdminRole)
                {
                    return Response.CreateErrorResponse(string.Format("The passed master database descriptor '{0}' has insufficient permissions. Sysadmin role is required to perform the database server role checking procedure.", request.MasterDatabaseDescriptor));
                }

                // Example: an empty UserName, or one equal to the descriptor's User, ends here
                // with success, since that account has just been shown to be sysadmin.
                if (string.IsNullOrEmpty(request.UserName) || string.Equals(request.UserName, databaseDescriptor.User))
                {
                    return new Response { Succeeded = true }.AppendInfo(request);
                }

                var result = sqlServerDatabaseManagement.DoesUserHaveSqlServerRole(databaseDescriptor, request.UserName, request.ExpectedSqlServerRole, out errorMessage);

                // A null result means the login was not found; otherwise true or false becomes
                // Succeeded directly, so a missing role yields an unsuccessful response rather
                // than one built by CreateErrorResponse.
                if (!result.HasValue)
                {
                    return Response.CreateErrorResponse(string.Format("The specified user: {0} does not exist. Database descriptor: {1}", request.UserName, request.MasterDatabaseDescriptor));
                }

                return new Response { Succeeded = result.Value }.AppendInfo(request);

            }
            catch (Exception e)
            {
                return Response.CreateErrorResponse(e, request, "Error on database credentials checker step.");
            }

        }
    }
}
