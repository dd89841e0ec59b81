/*
 * Exception carrying only a message, so callers can catch this case by its type.
 */
using System;
namespace VelnoLin.Infrastructure.DatabaseManagement
{
	public class SqlServerInstanceConfigurationInfoNotFoundException : Exception
	{
		public SqlServerInstanceConfigurationInfoNotFoundException(string message)
			: base(message)
		{
		}
	}
}
