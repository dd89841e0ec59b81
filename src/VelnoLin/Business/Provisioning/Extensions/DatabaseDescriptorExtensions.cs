/*
 * Checks whether the SQL Server that a database descriptor points at reports the instance name its
 * server string names. The descriptor is asserted first, then the server is queried for its name
 * and the server string is parsed; the two names are compared ignoring case.
 */
using VelnoLin.Infrastructure.Advanced.SqlServerManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;
using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Provisioning.Extensions
{
    public static class DatabaseDescriptorExtensions
    {
        public static async Task<(bool IsExpectedInstance, string ServerInstanceName, int? ServerPort, string ActualServerInstanceFqdn, string ActualServerInstanceName)>
            CheckForIsExpectedInstanceAsync(this DatabaseDescriptor databaseDescriptor, CancellationToken cancellationToken)
        {
            VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptorExtensions.Assert(databaseDescriptor);

            var serverInstanceName = await AsyncSqlServerDatabaseManagement.GetServerInstanceNameAsync(databaseDescriptor, cancellationToken).ConfigureAwait(false);

            var (serverInstanceFqdn, serverInstanceRelativeName, serverPort) = SqlServerDataSourceParser.Parse(databaseDescriptor.Server);
            var isExpectedInstance = string.Equals(serverInstanceName, serverInstanceRelativeName, StringComparison.InvariantCultureIgnoreCase);

            // The parsed instance name and port come second and third, the parsed host fourth, and
            // the queried name last.
            return new(isExpectedInstance, serverInstanceRelativeName, serverPort, serverInstanceFqdn, serverInstanceName);
        }
    }
}
