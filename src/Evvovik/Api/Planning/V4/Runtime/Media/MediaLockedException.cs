using System;

namespace Evvovik.Api.Planning.V4.Runtime.Media
{
	/// <summary>
	/// Exception thrown when the requested operation on a media is not possible
	/// because the media is already locked by Sidexis or another extension.
	/// </summary>
	/// <seealso cref="SirionaExtensionHostServices.OpenExtensionWorkspaces"/>
	public class MediaLockedException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MediaLockedException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public MediaLockedException(string message) : base(message)
		{
		}
	}
}
