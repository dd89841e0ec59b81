/*
 * Message-only exception that callers can catch apart from other failures.
 */
using System;
namespace VelnoLin.Infrastructure.DatabaseManagement
{
	public class SqlServerInstanceManagementException : Exception
	{
		public SqlServerInstanceManagementException(string message)
			: base(message)
		{
		}
	}
}
