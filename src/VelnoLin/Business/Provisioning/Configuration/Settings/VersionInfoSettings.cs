using System.Collections.Generic;

#nullable enable

namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
	/// <summary>
	///     Configurable settings for the versioning information.
	/// </summary>
	public class VersionInfoSettings : ISettings
	{
		/// <summary>
		///     Contains the value of the <see cref="TargetVersionDescriptorSettings"/> property.
		/// </summary>
		private TargetVersionSettings _targetVersionDescriptorSettings;

		/// <summary>
		///     Contains the value of the <see cref="SupportedVersionDescriptorSettings"/> property.
		/// </summary>
		private List<TargetVersionSettings> _supportedVersionDescriptorSettings;

		/// <summary>
		///     Gets/Sets the settings of the target version.
		/// </summary>
		public TargetVersionSettings TargetVersionDescriptorSettings
		{
			// Null until assigned; no instance is created here.
			get => _targetVersionDescriptorSettings;
			set => _targetVersionDescriptorSettings = value;
		}

		/// <summary>
		///     Gets/Sets the settings of supported target versions.
		/// </summary>
		public List<TargetVersionSettings> SupportedVersionDescriptorSettings
		{
			// The list is null until assigned rather than empty, and no check is made for
			// duplicates or for whether it includes the target version.
			get => _supportedVersionDescriptorSettings;
			set => _supportedVersionDescriptorSettings = value;
		}
	}
}
