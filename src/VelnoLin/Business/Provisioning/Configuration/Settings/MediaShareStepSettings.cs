#nullable enable

namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
	/// <summary>
	///     Configurable settings for the media share expansion steps.
	/// </summary>
	public class MediaShareStepSettings : ISettings
	{
		/// <summary>
		///     Contains the value of the <see cref="RequiredFreeDiskSpace"/> property.
		/// </summary>
		private double _requiredFreeDiskSpace;

		/// <summary>
		///     Gets/Sets the amount of required disk space in GB
		/// </summary>
		public double RequiredFreeDiskSpace
		{
			// Measured in GB; no range is enforced, so zero or a negative value is accepted as is.
			get => _requiredFreeDiskSpace;
			set => _requiredFreeDiskSpace = value;
		}
	}
}
