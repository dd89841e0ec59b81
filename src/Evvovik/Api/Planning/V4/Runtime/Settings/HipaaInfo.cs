using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
	/// <summary>
	/// Contains configured HIPPA settings.
	/// </summary>
	public sealed class HipaaInfo
	{
		/// <summary>
		/// The configuration is fetched once, so this object is a snapshot of the privacy settings
		/// at construction.
		/// </summary>
		internal HipaaInfo(IHipaaConfigurationGateway hipaaConfigurationGateway)
		{
			IHipaaConfiguration config = hipaaConfigurationGateway.GetHipaaConfiguration();
			ShowCardId = config.ShowCardId;
			ShowLastName = config.ShowLastName;
			ShowFirstName = config.ShowFirstName;
			ShowBirthDate = config.ShowBirthDate;
			ShowPatientImage = config.ShowPatientImage;
		}

		/// <summary>
		/// Gets the whether to show the patient's card ID.
		/// </summary>
		public bool ShowCardId { get; private set; }

		/// <summary>
		/// Gets the whether to show the patient's last name.
		/// </summary>
		public bool ShowLastName { get; private set; }

		/// <summary>
		/// Gets the whether to show the patient's first name.
		/// </summary>
		public bool ShowFirstName { get; private set; }

		/// <summary>
		/// Gets the whether to show the patient's birth date.
		/// </summary>
		public bool ShowBirthDate { get; private set; }

		/// <summary>
		/// Gets the whether to show the patient's picture.
		/// </summary>
		public bool ShowPatientImage { get; private set; }

		/// <summary>Determines whether the specified object holds the same settings as this instance.</summary>
		public override bool Equals(object obj)
		{
			// Any non-HipaaInfo object, including null, compares unequal.
			var rhs = obj as HipaaInfo;
			if (rhs == null)
			{
				return false;
			}

			// Two instances are equal when all five visibility flags match; GetHashCode is not
			// overridden to match.
			return ShowCardId == rhs.ShowCardId && ShowLastName == rhs.ShowLastName &&
				ShowFirstName == rhs.ShowFirstName && ShowBirthDate == rhs.ShowBirthDate &&
				ShowPatientImage == rhs.ShowPatientImage;
		}
	}
}
