/*
 * Checks a SQL Server before provisioning, filling a response object and a list of hints with what
 * it finds. After the request is validated, the server is probed in order: reachability through
 * the master database, whether the desired port reaches the expected instance, and whether the
 * connecting user is sysadmin. Next it checks whether each user account converts to a security
 * identifier and, on a first install only, whether an existing SIDEXIS database already holds jobs
 * from another server job. An unreachable server, a failed role query or conflicting jobs throw
 * DatabaseServerValidationException. A port mismatch, missing sysadmin or bad accounts only add
 * hints or response fields.
 */
using System;
using System.Linq;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Business;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class DatabaseServerValidationOperations
    {
        public static void ValidateDatabaseServer(IDatabaseServerValidation request
            , out System.Collections.Generic.List<Hint> hints, out DatabaseServerValidationResponseData result
            , CancellationToken cancellationToken)
        {
            DatabaseServerValidationRequestValidation.Assert(request);

            cancellationToken.ThrowIfCancellationRequested();
            hints = new System.Collections.Generic.List<Hint>();
            // The as cast passes null when the request does not implement ITransitionRequest.
            result = new DatabaseServerValidationResponseData(request as ITransitionRequest);

            var databaseManagement = new SqlServerDatabaseManagement();
            result.IsSqlServerReachable = databaseManagement.DoesDatabaseExist(request.MasterDatabaseDescriptor, "master", out var sqlErrorInfo);

            // A false result and any error text both abort, and the exception carries the partly
            // filled result.
            if (!result.IsSqlServerReachable || !string.IsNullOrWhiteSpace(sqlErrorInfo))
                throw new DatabaseServerValidationException(sqlErrorInfo, result);

            cancellationToken.ThrowIfCancellationRequested();
            ReportErrorIfDesiredPortIsNotUsedByExpectedInstance(request.MasterDatabaseDescriptor, request.DesiredSqlServerPort, databaseManagement, result, hints);

            cancellationToken.ThrowIfCancellationRequested();
            var specifiedUserIsSysAdmin = databaseManagement.DoesUserHaveSqlServerRole(request.MasterDatabaseDescriptor, SqlServerRoleDescriptor.SysAdmin, out sqlErrorInfo);

            // This call overwrites sqlErrorInfo from the reachability check, so only the role
            // query's own error decides here.
            if (string.IsNullOrEmpty(sqlErrorInfo))
                result.SpecifiedUserIsSysAdmin = specifiedUserIsSysAdmin;
            else
                throw new DatabaseServerValidationException(
                    "Cannot check database server role: " + SqlServerRoleDescriptor.SysAdmin + ". " +
                    "Database descriptor: " + request.MasterDatabaseDescriptor + ". " + sqlErrorInfo);

            result.IntegratedSecurityUsed = request.MasterDatabaseDescriptor.UseIntegratedSecurity;

            // Missing sysadmin is not fatal and only adds a hint. Reaching this point means the
            // role query itself succeeded.
            if (!specifiedUserIsSysAdmin)
            {
                var hintText = "Specified user does not have server role: " + SqlServerRoleDescriptor.SysAdmin + ". " +
                              "Database descriptor: " + request.MasterDatabaseDescriptor + ". " + sqlErrorInfo;
                hints.Add(new Hint(HintCategory.DatabaseServer, hintText));
            }

            cancellationToken.ThrowIfCancellationRequested();
            // Accounts are checked one by one, and an account listed twice that fails conversion
            // is recorded twice.
            foreach (var userAccount in request.UserAccountList)
            {
                var windowsAccountDescriptor = new WindowsAccountDescriptor(userAccount);

                windowsAccountDescriptor.TryConvertToSecurityIdentifier(out _, out var errorMessageConversion);

                if (!string.IsNullOrEmpty(errorMessageConversion))
                {
                    result.InvalidUserAccounts.Add(userAccount);

                    hints.Add(new Hint(HintCategory.DatabaseServer, errorMessageConversion));
                }
            }

            cancellationToken.ThrowIfCancellationRequested();
            // IsValid reflects only account conversion, so a port mismatch or missing sysadmin
            // leave it true. It is set before the last check, so a thrown conflict still carries
            // it.
            result.IsValid = !result.InvalidUserAccounts.Any();

            ReportErrorIfDestinationDatabaseIsAlreadyInUseByAnotherInstallation(request.MasterDatabaseDescriptor, request.PackageId, request.VersionId, request.ProvisioningModeIsFirstInstall, request.ServerJobId, databaseManagement, result);
        }

        /// <summary>
        /// Rebuilds the master descriptor with the desired port and asks whether that port answers
        /// as the expected instance. Nothing is reported when no instance name came back or the
        /// instance matches. Otherwise both names go into the result and a hint.
        /// </summary>
        private static void ReportErrorIfDesiredPortIsNotUsedByExpectedInstance(DatabaseDescriptor masterDatabaseDescriptor, int desiredSqlServerPort, SqlServerDatabaseManagement databaseManagement, DatabaseServerValidationResponseData result, System.Collections.Generic.ICollection<Hint> hints)
        {
            var (isExpectedInstance, expectedInstanceName, sqlServerPort, hostOrAlias, invalidInstanceName) = new SqlServerDatabaseDescriptorBuilder().PopulateByDatabaseDescriptor(masterDatabaseDescriptor).WithServerPort(desiredSqlServerPort) .Build().CheckForIsExpectedInstance(databaseManagement, out _);

            if (string.IsNullOrWhiteSpace(invalidInstanceName) || isExpectedInstance)
                return;

            result.InvalidInstanceName = invalidInstanceName;
            result.ExpectedInstanceName = expectedInstanceName;
            hints.Add(new Hint(HintCategory.DatabaseServer, $"The specified port '{sqlServerPort}' points on the '{hostOrAlias}\\{invalidInstanceName}' instance. Expected instance '{hostOrAlias}\\{expectedInstanceName}'."));
        }

        private static void ReportErrorIfDestinationDatabaseIsAlreadyInUseByAnotherInstallation(DatabaseDescriptor masterDatabaseDescriptor, Guid packageId, Guid versionId, bool provisioningModeIsFirstInstall, Guid serverJobId, SqlServerDatabaseManagement databaseManagement, DatabaseServerValidationResponseData result)
        {
            // The conflict check runs only for a first install.
            if (!provisioningModeIsFirstInstall)
                return;

            // An error while looking up the database aborts, whereas a missing database simply
            // means there is nothing to conflict with.
            var sidexisDatabaseExists = databaseManagement.DoesDatabaseExist(masterDatabaseDescriptor, "sidexis", out var errorInfo);
            if (!string.IsNullOrWhiteSpace(errorInfo))
                throw new DatabaseServerValidationException(errorInfo, result);

            if (!sidexisDatabaseExists)
                return;

            var sidexisDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder().PopulateByDatabaseDescriptor(masterDatabaseDescriptor).WithDatabaseName("SIDEXIS").Build();
            var jobDescriptors = ProvisioningAdministrator.GetServerInitialJobs(sidexisDatabaseDescriptor, new VelnoLin.Services.ProvisioningService.Contracts.GetServerProvisioningJobRequest(packageId, versionId));

            // A null result, or jobs whose Ids all equal serverJobId, means no conflict. For
            // example, two jobs both carrying serverJobId pass, but one job with any other Id
            // fails. An empty list also passes, because All is true on empty input.
            if (jobDescriptors.Result == null || jobDescriptors.Result.All((job) => job.Id == serverJobId))
                return;

            // reportTargetDatabaseAlreadyContainsProvisioningJobsNotFromSameServerJob
            result.TargetDatabaseAlreadyContainsProvisioningJobDescriptors.AddRange(jobDescriptors.Result);

            // Every returned job, including ones that match serverJobId, has already been copied
            // into the result the exception carries.
            throw new DatabaseServerValidationException("There is initially no sql server instance (when detecting provisioning mode)! If provisioning continues, it would corrupt the target database!!!", result);
        }
    }
}
