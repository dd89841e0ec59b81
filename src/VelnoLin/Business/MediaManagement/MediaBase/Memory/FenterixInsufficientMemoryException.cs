/*
 * Exception type for operations that need too much memory, with constructors for a default
 * message, a custom message, a wrapped inner exception, and deserialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.MediaManagement.MediaBase.Memory
{
	public class FenterixInsufficientMemoryException : FenterixBaseException
	{
		public FenterixInsufficientMemoryException()
			: base("The requested operation requires too much memory.")
		{
		}

		public FenterixInsufficientMemoryException(string message)
			: base(message)
		{
		}

		public FenterixInsufficientMemoryException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Deserialization constructor; the attribute demands serialization-formatter permission
		/// from callers.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected FenterixInsufficientMemoryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
