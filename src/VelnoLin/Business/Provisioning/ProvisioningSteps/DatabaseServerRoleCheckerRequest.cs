/*
 * Carries the inputs for checking that a SQL Server login holds a server role: a master-database
 * connection, the user name to check and the expected role. DatabaseServerRoleCheckerStep consumes
 * it after calling Assert.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class DatabaseServerRoleCheckerRequest : IActionRequest, IRequest
    {
        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

        /// <summary>
        /// Sql server user name to check role for.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Sql server role that the step checks the user for.
        /// </summary>
        public SqlServerRoleDescriptor ExpectedSqlServerRole { get; set; }

        #region IRequest Members

        /// <summary>
        /// ExpectedSqlServerRole is formatted directly; only the master descriptor goes through
        /// ToLogMessage.
        /// </summary>
        public string ToLogMessageInternal()
        {
            return string.Format("Source master database descriptor: {0}. User name: '{1}'. Expected sql server role: {2}.",
                MasterDatabaseDescriptor.ToLogMessage(),
                UserName,
                ExpectedSqlServerRole);
        }

        #endregion
    }

    public static class DatabaseServerRoleCheckerRequestExtensions
    {
        public static void Assert(this DatabaseServerRoleCheckerRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.MasterDatabaseDescriptor, () => request.MasterDatabaseDescriptor);
            // Beyond being non-null, the descriptor must report itself as a master database; an
            // empty UserName is allowed, and the step then treats the check as being about the
            // descriptor's own user.
            Assertion.IsTrue(request.MasterDatabaseDescriptor.IsMaster());
        }
    }
}
