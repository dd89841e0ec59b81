using VelnoLin.Data.Dto.Base;

using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace VelnoLin.Data.Services.Contracts.Base
{
	/// <summary>
	/// Two use cases for this
	/// 1) During validate all mode, return the list of all errors
	/// 2) When a save fails, that can either be because of DTO validation issues (if that snuck through)
	/// 	or because of other internal database validation issues.  Those can be encapsulated here as well.
	/// </summary>
	[DataContract]
	public class ValidationResult
	{
		/// <summary>
		/// Violations starts empty, so a fresh result reports Success.
		/// </summary>
		public ValidationResult()
		{
			Violations = new List<string>();
		}

		/// <summary>
		/// Success is derived, so adding any violation makes the result fail.
		/// </summary>
		public bool Success => !Violations.Any();

		[DataMember]
		public List<string> Violations { get; private set; }

		/// <summary>
		/// Raises a typed fault carrying this result so WCF clients can catch it.
		/// </summary>
		public void ThrowOnFault()
		{
			if (!Success)
				throw new FaultException<ValidationResult>(this);
		}

		public override string ToString()
		{
			var prefix = "ValidationResult: ";

			// Aggregate needs at least one element; this branch only runs when there is one.
			if (!Success)
				return prefix + "Failed - " + Violations.Aggregate((a,b) => a + ", " + b);

			return prefix + "Success.";
		}
	}
}
