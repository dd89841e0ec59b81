/*
 * Reads the SidexisCommonConfiguration section of the application configuration once, in the
 * static constructor, and exposes each setting through a read-only static property. Each setting
 * is read with GetConfigurationValue together with a default value. The fields are static readonly
 * and are assigned only on the first use of the class, so edits to the configuration file after
 * that point are not seen by this class.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Evvovik.Sidexis.Business.Common.Configuration
{
    using System;

    public static class SidexisCommonConfiguration
    {
        private static readonly bool _checkVideoCard;
        private static readonly bool _showPotiSlider;
        private static readonly TimeSpan _appCloseWatchdogTimeout;
        private static readonly long _minimumPDataSizeOnAcquisitionInByte;
        private static readonly long _minimumPDataSizeForWatchdogInMB;
        private static readonly long _maximumItemsPerImportProcess;
        private static readonly long _minimumItemsForVolumeImportProcess;

        static SidexisCommonConfiguration()
        {
            // The type initializer runs once. An exception thrown here surfaces as a
            // TypeInitializationException on every later access to the class.
            NameValueCollection business = ConfigurationManager.GetSection("SidexisCommonConfiguration") as NameValueCollection;
            _checkVideoCard = business.GetConfigurationValue("CheckVideoCard", true);
            _showPotiSlider = business.GetConfigurationValue("ShowPotiSlider", false);
            _appCloseWatchdogTimeout = business.GetConfigurationValue("AppCloseWatchdogTimeout", TimeSpan.FromSeconds(25));
            // The default is 1024 * 1024 * 1024 = 1,073,741,824 bytes (1 GiB). This product is
            // computed as an int and still fits below int.MaxValue before it is widened to long.
            _minimumPDataSizeOnAcquisitionInByte = business.GetConfigurationValue("MinimumPDataSizeOnAcquisitionInByte", 1024 * 1024 * 1024);
            // The default is 10 * 1024 = 10,240, measured in megabytes (10 GiB), unlike the
            // byte-based value above.
            _minimumPDataSizeForWatchdogInMB = business.GetConfigurationValue("MinimumPDataSizeForWatchdogInMB", 10 * 1024);

            _maximumItemsPerImportProcess = business.GetConfigurationValue("MaximumItemsPerImportProcess", 30);
            _minimumItemsForVolumeImportProcess = business.GetConfigurationValue("MinimumItemsForVolumeImportProcess", 50);
        }

        public static long MaximumItemsPerImportProcess
        {
            get { return _maximumItemsPerImportProcess; }
        }

        public static long MinimumItemsForVolumeImportProcess
        {
            get { return _minimumItemsForVolumeImportProcess; }
        }

        public static bool CheckVideoCard
        {
            get { return _checkVideoCard; }
        }

        public static bool ShowPotiSlider
        {
            get { return _showPotiSlider; }
        }

        public static TimeSpan AppCloseWatchdogTimeout
        {
            get { return _appCloseWatchdogTimeout; }
        }

        public static long MinimumPDataSizeOnAcquisitionInByte
        {
            get { return _minimumPDataSizeOnAcquisitionInByte; }
        }

        public static long MinimumPDataSizeForWatchdogInMB
        {
            get { return _minimumPDataSizeForWatchdogInMB; }
        }
    }
}
