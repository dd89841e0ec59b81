/*
 * Checks a request to change a local SQL Server instance's TCP port before it is applied. It needs
 * a server and instance name, a port accepted by TcpPortValidation, a restart timeout above zero,
 * and a server name that NetworkHostHandler.IsOnLocalHost accepts.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class LocalSqlServerInstanceTcpPortAdjustmentValidation
    {
        public static void Assert(this ILocalSqlServerInstanceTcpPortAdjustment localSqlServerInstanceTcpPortAdjustment)
        {
            // The null check comes before any property is read from the request.
            Assertion.NotNull(localSqlServerInstanceTcpPortAdjustment, nameof(ILocalSqlServerInstanceTcpPortAdjustment));
            Assertion.NotNullOrWhiteSpace(localSqlServerInstanceTcpPortAdjustment.SqlServerName, nameof(localSqlServerInstanceTcpPortAdjustment.SqlServerName));
            Assertion.NotNullOrWhiteSpace(localSqlServerInstanceTcpPortAdjustment.SqlServerInstanceName, nameof(localSqlServerInstanceTcpPortAdjustment.SqlServerInstanceName));
            string message;
            // Arguments run left to right, so ValidateTcpPort fills message before it is passed on
            // as the failure text.
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(localSqlServerInstanceTcpPortAdjustment.SqlServerTcpPort, out message), message);
            // For example, a timeout of 0 or -5 fails, and 30 passes.
            Assertion.IsTrue(localSqlServerInstanceTcpPortAdjustment.RestartSqlServerInstanceTimeoutInSeconds > 0, string.Format("The sql server instance restart timeout you've specified '{0}' must be greater than zero.", localSqlServerInstanceTcpPortAdjustment.RestartSqlServerInstanceTimeoutInSeconds));
            // The message joins the names with a backslash, so server "db1" and instance "SQL01"
            // appear as 'db1\SQL01'.
            Assertion.IsTrue(NetworkHostHandler.IsOnLocalHost(localSqlServerInstanceTcpPortAdjustment.SqlServerName), $"The sql server instance you've specified '{localSqlServerInstanceTcpPortAdjustment.SqlServerName + "\\" + localSqlServerInstanceTcpPortAdjustment.SqlServerInstanceName}' must be on localhost.");
        }
    }
}
