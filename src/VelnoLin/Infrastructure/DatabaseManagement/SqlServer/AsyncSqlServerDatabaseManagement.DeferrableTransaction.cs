/*
 * Runs WriteLogLines with the given file name, lines and token on the thread pool and awaits it.
 * Any exception, cancellation included, is caught and discarded, so callers never see a failure.
 */
using Microsoft.SqlServer.Management.Smo;
using VelnoLin.Infrastructure.Advanced;
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

#nullable enable
namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        public static async Task ExecuteDeferrableTransactionAsync(string? logFileFullName, IEnumerable<string>? logLines, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Run(() => WriteLogLines(logFileFullName, logLines, cancellationToken), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }
    }
}
#nullable disable
