/*
 * Supplies media share step settings, taking the required free disk space from the configuration
 * section when it can be read and otherwise from the fallback given to the constructor. The value
 * is resolved once at construction and reused by every GetSettings call.
 */
namespace VelnoLin.Business.Provisioning.Configuration.Provider
{
    using VelnoLin.Business.Provisioning.Configuration.Settings;

    public class MediaShareStepSettingsProvider : ISettingsProvider<MediaShareStepSettings>
    {
        private double RequiredFreeDiskSpace { get; set; }

        private double RequiredFreeDiskSpaceFallback { get; set; }

        public MediaShareStepSettingsProvider(double requiredFreeDiskSpaceFallback)
        {
            this.RequiredFreeDiskSpaceFallback = requiredFreeDiskSpaceFallback;

            // A missing section and an unreadable attribute both use the fallback; for example,
            // fallback 5 with no section gives 5.
            this.RequiredFreeDiskSpace = MediaShareStepSection.Settings?.RequiredFreeDiskSpace ?? this.RequiredFreeDiskSpaceFallback;
        }

        public MediaShareStepSettings GetSettings()
        {
            return new MediaShareStepSettings { RequiredFreeDiskSpace = this.RequiredFreeDiskSpace };
        }

        public string ToLogMessage()
        {
            return $@"RequiredFreeDiskSpace {this.RequiredFreeDiskSpace}.";
        }
    }
}
