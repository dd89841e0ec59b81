/*
 * Loads the minimum and maximum tilt-head adjustment angles from the VolumeAdjustmentConfiguration
 * section. The static constructor does this on first use, and LoadConfiguration can assign them
 * again later.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Evvovik.Sidexis.Business.Common.Configuration
{
    public static class VolumeAdjustmentConfiguration
    {
        static VolumeAdjustmentConfiguration()
        {
            LoadConfiguration();

        }

        public static double MaximumTiltHeadAdjustmentAngle { get; private set; }
        public static double MinimumTiltHeadAdjustmentAngle { get; private set; }
        /// <summary>
        /// The setters are private, so this method is the only writer. Both angles have a default
        /// of 0.
        /// </summary>
        public static void LoadConfiguration()
        {
            NameValueCollection business = ConfigurationManager.GetSection("VolumeAdjustmentConfiguration") as NameValueCollection;
            MaximumTiltHeadAdjustmentAngle = business.GetConfigurationValue("MaximumTiltHeadAdjustmentAngle", 0);
            MinimumTiltHeadAdjustmentAngle = business.GetConfigurationValue("MinimumTiltHeadAdjustmentAngle", 0);
        }


    }
}
