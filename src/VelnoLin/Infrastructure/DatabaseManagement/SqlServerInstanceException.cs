/*
 * An exception type that can carry a message and an inner exception, and is marked serializable so
 * it can be written out and rebuilt.
 */
using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
	[Serializable]
	public class SqlServerInstanceException : Exception
	{
		public SqlServerInstanceException()
		{
		}

		public SqlServerInstanceException(string message)
			: base(message)
		{
		}

		public SqlServerInstanceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Called during deserialization; the base Exception restores its message and inner
		/// exception from info.
		/// </summary>
		protected SqlServerInstanceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
