/*
 * Manages one named SQL Server instance on this machine by pairing registry settings, such as TCP
 * enablement and a static port, with control of its Windows service. The constructor rejects a
 * null instance name or a non-local host. It then fixes the service name and registry handler that
 * every instance method uses. Service operations report failures through an error string, which is
 * turned into an exception. The static members scan every local instance without a constructed
 * handler.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement
{
    using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
    using Microsoft.SqlServer.Management.Smo;
    using VelnoLin.Infrastructure.Core;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Threading;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;


    public class SqlServerLocalInstanceHandler
    {
        private readonly SqlServerRegistryHandler _sqlServerRegistryHandler;
        /// <summary>
        /// Derived from the instance name: "SQLEXPRESS" gives "MSSQL$SQLEXPRESS".
        /// </summary>
        private readonly string _sqlServerServiceName;


        public SqlServerLocalInstanceHandler(string hostname, string instanceName)
        {
            if (instanceName == null)
                throw new ArgumentNullException(nameof(instanceName));

            if (!NetworkHostHandler.IsOnLocalHost(hostname))
                throw new UnsupportedFeatureException($"{nameof(SqlServerLocalInstanceHandler)} only supports local SQL Server instances.");

            _sqlServerServiceName = "MSSQL$" + instanceName;

            _sqlServerRegistryHandler = new SqlServerRegistryHandler(instanceName);
        }


        /// <summary>
        /// ToArray runs the lazy iterator at once, so the registry is read during this call and the
        /// result can be enumerated again without rereading it.
        /// </summary>
        public static IEnumerable<(string InstanceName, int Port)> GetLocalSqlServerInstancesPorts() => DoGetLocalSqlServerInstancesPorts().ToArray();

        private static IEnumerable<(string InstanceName, int Port)> DoGetLocalSqlServerInstancesPorts()
        {
            foreach (var localSqlServerInstanceName in SqlServerRegistryHandler.GetLocalSqlServerInstanceNames())
            {
                SqlServerRegistryHandler sqlServerRegistryHandler = new SqlServerRegistryHandler(localSqlServerInstanceName);

                // Yields one tuple per port, so an instance with two ports appears twice and one
                // with no ports not at all.
                foreach (int port in sqlServerRegistryHandler.GetUsedTcpPorts())
                    yield return (localSqlServerInstanceName, port);
            }
        }

        public void EnableTcp()
        {
            // Reading first skips the registry write when TCP is already on.
            if (!_sqlServerRegistryHandler.IsTcpEnabled())
                _sqlServerRegistryHandler.EnableTcp();
        }

        public bool IsTcpEnabled() => _sqlServerRegistryHandler.IsTcpEnabled();

        public void SetStaticTcpPort(string port)
        {
            _sqlServerRegistryHandler.SetStaticTcpPort(port);
        }

        public void RestartInstance(int timeoutInSeconds, CancellationToken cancellationToken)
        {
            ServiceHandler.RestartService(_sqlServerServiceName, timeoutInSeconds, cancellationToken, out var errorDetails);

            // A null or empty detail means success; any text becomes the exception message.
            if (!string.IsNullOrEmpty(errorDetails))
                throw new SqlServerInstanceConfigurationModificationException(errorDetails);
        }

        public bool DoesInstanceExist() => ServiceHandler.DoesWindowsServiceExist(_sqlServerServiceName);

        public bool IsSqlInstanceRunning() => ServiceHandler.IsWindowsServiceRunning(_sqlServerServiceName);

        public void StartSqlInstance(int startTimeoutInSec, CancellationToken cancellationToken)
        {
            ServiceHandler.StartService(_sqlServerServiceName, startTimeoutInSec, cancellationToken, out var errorDetails);

            if (!string.IsNullOrEmpty(errorDetails))
                throw new SqlServerInstanceException($"Cannot start MS SQL Server instance. Details: '{errorDetails}'.");
        }

        public static bool IsAnySqlServerInstancePresent()
            => ServiceHandler.AnyWindowsServiceExists(serviceName => serviceName?.StartsWith("MSSQL$", StringComparison.InvariantCultureIgnoreCase) ?? false);
    }
}
