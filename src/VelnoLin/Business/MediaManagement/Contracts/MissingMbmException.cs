/*
 * Exception with only a parameterless constructor, so it carries the default message and no inner
 * exception.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts
{
	public class MissingMbmException : Exception
	{
		public MissingMbmException()
		{
		}
	}
}
