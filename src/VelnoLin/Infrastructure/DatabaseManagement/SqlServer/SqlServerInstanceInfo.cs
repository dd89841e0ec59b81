/*
 * Holds the host, instance name and optional port that identify a SQL Server instance, and answers
 * whether that host is the local machine.
 */
using System;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	public class SqlServerInstanceInfo
	{
		private readonly Lazy<bool> _isOnLocalHostLazy;

		public SqlServerInstanceInfo(string sqlServerHostName,
			string sqlServerInstanceName,
			int? sqlServerInstancePort = default(int?))
		{
			Assertion.NotNullOrWhiteSpace(sqlServerHostName,
				nameof(sqlServerHostName));
			Assertion.NotNullOrWhiteSpace(sqlServerInstanceName,
				nameof(sqlServerInstanceName));

			SqlServerHostName = sqlServerHostName;
			SqlServerInstanceName = sqlServerInstanceName;
			SqlServerInstancePort = sqlServerInstancePort;
			// The local-host check runs once, on the first read of IsOnLocalHost. The true flag
			// makes the Lazy thread-safe, so concurrent readers share one result.
			_isOnLocalHostLazy = new Lazy<bool>(() => NetworkHostHandler.IsOnLocalHostFast(sqlServerHostName),
				true);
		}

		public string SqlServerHostName { get; }
		public string SqlServerInstanceName { get; }
		/// <summary>
		/// Null when no port was passed to the constructor.
		/// </summary>
		public int? SqlServerInstancePort { get; }
		public bool IsOnLocalHost => _isOnLocalHostLazy.Value;
	}
}
