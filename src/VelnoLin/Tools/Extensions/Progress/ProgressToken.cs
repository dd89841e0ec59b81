using System;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Events;


namespace VelnoLin.Tools.Extensions.Progress
{
	/// <summary>
	/// This class represents a token for an event that can show progress to the user, for a determinate or indeterminate task.
	/// </summary>
	[Serializable]
	internal class ProgressToken : IProgressToken
	{
		public ProgressToken(Guid id, string description, string longDescription, float progressValue)
		{
			Id = id;
			Description = description;
			LongDescription = longDescription;
			ProgressValue = progressValue;
		}

		/// <summary>
		/// short description of the starting activity; if empty, suggests that we should use the previous description to the user
		/// </summary>
		public string Description { get; private set; }

		/// <summary>
		/// maybe the string of the error that occurred or something like that (to show them a progress dialog culminating in an error)
		/// </summary>
		public string LongDescription { get; private set; }

		/// <summary>
		/// maybe count into collection or % representing 0 to 1
		/// </summary>
		public float ProgressValue { get; private set; }

		/// <summary>
		/// Unique identification of the token.
		/// </summary>
		public Guid Id { get; private set; }
	}
}
