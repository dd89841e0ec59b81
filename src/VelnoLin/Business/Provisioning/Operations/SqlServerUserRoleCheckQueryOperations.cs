using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Threading;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Query operations checking whether the specified user has expected SQL server role or not.
    /// </summary>
    public abstract class SqlServerUserRoleCheckQueryOperations
    {
        #region **********  Operations  **********

        /// <summary>
        /// Query checks whether the specified user has expected SQL server role or not.
        /// </summary>
        public static Boolean CheckUserHasSqlServerRole(ISqlServerUserRoleCheck request, CancellationToken cancellationToken)
        {
            // are the specified parameters correct
            DatabaseServerRoleCheckerValidation.Assert(request);
            // Cancellation is honoured only after validation, so a malformed request fails with a
            // validation error even when the token is already cancelled.
            cancellationToken.ThrowIfCancellationRequested();

            // init query logic object(s)
            SqlServerDatabaseManagement databaseManagement = new SqlServerDatabaseManagement();

            // the passed master database descriptor must be a sysadmin to run the checking procedure
            CheckIfSysAdmin(databaseManagement, request);

            // no other user to check, or the user to check is the master database user (already verified as sysadmin)
            String userNameOfTheUserIWantToCheck = request.UserName;
            // A null or empty user name means only the master account is checked, and passing that
            // check counts as success.
            if (String.IsNullOrEmpty(userNameOfTheUserIWantToCheck))
                return (true);
            else {
                // The comparison is ordinal and case-sensitive, so a login spelled with different
                // case is still queried against the server.
                if (String.Equals(request.UserName, request.MasterDatabaseDescriptor.User))
                    return (true);
                else
                    cancellationToken.ThrowIfCancellationRequested();
            }

            // return query result
            return (CheckIfUserHasExpectedRole(databaseManagement, request));
        }

        /// <summary>
        /// Check whether the user of the passed master database descriptor is a sysadmin.
        /// </summary>
        private static void CheckIfSysAdmin(SqlServerDatabaseManagement databaseManagement, ISqlServerUserRoleCheck request)
        {
            // A non-empty error message takes precedence over the returned flag, which is not
            // trusted once an error is reported.
            Boolean isSysAdmin = databaseManagement.DoesUserHaveSqlServerRole(request.MasterDatabaseDescriptor, SqlServerRoleDescriptor.SysAdmin, out String errorMessage);
            // The exception message names the expected role from the request, although the check
            // performed here is always for sysadmin.
            if (!String.IsNullOrEmpty(errorMessage))
                throw new ProvisioningException($"Cannot check database server role: {request.ExpectedSqlServerRole}. " +
                                                $"Database descriptor: {request.MasterDatabaseDescriptor}. {errorMessage}");
            else {
                // The master account must be sysadmin, otherwise the method throws instead of
                // returning false, so callers never get a false result for this case.
                if (!isSysAdmin)
                    throw new ProvisioningException($"The passed master database descriptor '{request.MasterDatabaseDescriptor}' has insufficient permissions. " +
                                                    $"Sysadmin role is required to perform the database server role checking procedure.");
            }
        }

        /// <summary>
        /// Check whether the specified user has the expected role of the request.
        /// </summary>
        /// <returns>True, if the specified user has the expected role, otherwise false</returns>
        private static Boolean CheckIfUserHasExpectedRole(SqlServerDatabaseManagement databaseManagement, ISqlServerUserRoleCheck request)
        {
            var result = databaseManagement.DoesUserHaveSqlServerRole(request.MasterDatabaseDescriptor, request.UserName, request.ExpectedSqlServerRole, out String errorMessage);

            // check result
            if (!String.IsNullOrEmpty(errorMessage))
                throw new ProvisioningException($"The specified user: {request.UserName}. " +
                                                $"Cannot check database server role: {request.ExpectedSqlServerRole}. " +
                                                $"Database descriptor: {request.MasterDatabaseDescriptor}. {errorMessage}");
            else {
                // A null result means the login was not found; it is reported as an exception so
                // the cast below never unboxes null.
                if (result == null)
                    throw new ProvisioningException($"The specified user: {request.UserName} does not exist. " +
                                                    $"Database descriptor: {request.MasterDatabaseDescriptor}");
            }

            // return result
            return ((Boolean)result);
        }

        #endregion
    }
}
