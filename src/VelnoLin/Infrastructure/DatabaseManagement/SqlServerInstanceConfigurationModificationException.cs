/*
 * A message-only exception type that lets callers handle this failure separately.
 */
using System;
namespace VelnoLin.Infrastructure.DatabaseManagement
{
	public class SqlServerInstanceConfigurationModificationException : Exception
	{
		public SqlServerInstanceConfigurationModificationException(string message)
			: base(message)
		{
		}
	}
}
