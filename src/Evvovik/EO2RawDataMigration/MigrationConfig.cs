using Evvovik.Acquisition.Common.Defines;

namespace Evvovik.EO2RawDataMigration
{
    internal static class MigrationConfig
    {
        /// <summary>
        /// Settings key that holds the migration state; changing it makes every server look
        /// unmigrated and run again.
        /// </summary>
        internal const string ISettingsGatewayKey = "EO2/RawDataMigrationV1State";
        internal const string EO2NameSpace = "EO2";

        internal const bool UseDryRun = true;

        /// <summary>
        /// Set this constant to true if you want the objects in the EO2 database to be deleted. 
        /// </summary>
        internal const bool DeleteOldData = true;

        internal const bool AllowDeletionOfNewRawImageDto = true;

        /// <summary>
        /// Text of the device type enum value, for comparing against string device types.
        /// </summary>
        internal static readonly string DeviceTypeFilter = DEVICE_TYPE.DEVICE_TYPE_OP_SL.ToString();
    }
}
