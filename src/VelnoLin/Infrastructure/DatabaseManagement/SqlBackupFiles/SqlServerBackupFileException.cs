/*
 * Exception for backup file errors that carries only a message, which is passed unchanged to the
 * base Exception.
 */
using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
	public class SqlServerBackupFileException : Exception
	{
		public SqlServerBackupFileException(string message) : base(message)
		{
		}
	}
}
