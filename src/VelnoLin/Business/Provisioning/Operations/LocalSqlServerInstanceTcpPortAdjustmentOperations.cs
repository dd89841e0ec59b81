/*
 * Sets a local SQL Server instance to listen on a fixed TCP port. After the request is validated
 * and cancellation is checked, one handler for the named server and instance enables TCP, sets the
 * static port, and then restarts the instance within the request's timeout.
 */
using System.Globalization;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.DatabaseManagement;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class LocalSqlServerInstanceTcpPortAdjustmentOperations
    {
        public static void AdjustSqlServerInstanceTcpPort(ILocalSqlServerInstanceTcpPortAdjustment localSqlServerInstanceTcpPortAdjustment, CancellationToken cancellationToken)
        {
            LocalSqlServerInstanceTcpPortAdjustmentValidation.Assert(localSqlServerInstanceTcpPortAdjustment);

            cancellationToken.ThrowIfCancellationRequested();

            var localSqlServerInstanceHandler = new SqlServerLocalInstanceHandler(localSqlServerInstanceTcpPortAdjustment.SqlServerName, localSqlServerInstanceTcpPortAdjustment.SqlServerInstanceName);
            localSqlServerInstanceHandler.EnableTcp();

            var sqlServerTcpPort = localSqlServerInstanceTcpPortAdjustment.SqlServerTcpPort;
            // The port is formatted with the invariant culture so the text passed to the handler
            // does not depend on the current thread's culture; for example, 1433 becomes "1433".
            localSqlServerInstanceHandler.SetStaticTcpPort(sqlServerTcpPort.ToString(CultureInfo.InvariantCulture));

            // The restart comes after both TCP settings. The token is passed in so that waiting
            // for the restart can be cancelled.
            localSqlServerInstanceHandler.RestartInstance(localSqlServerInstanceTcpPortAdjustment.RestartSqlServerInstanceTimeoutInSeconds, cancellationToken);
        }
    }
}
