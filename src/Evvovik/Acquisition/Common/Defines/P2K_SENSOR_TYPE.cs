/*
 * Numbers the sensor kinds with long-backed values from 0 to 13; the NULL entry is zero and so is
 * the default.
 */
namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Enumerates the Sensor types
    /// </summary>
    public enum P2K_SENSOR_TYPE : long
    {
        P2K_SENSOR_NULL = 0,
        P2K_SENSOR_PAN = 1,
        P2K_SENSOR_PAN_CEPH = 2,
        P2K_SENSOR_PAN_CEPH_TSA = 3,
        P2K_SENSOR_PAN_TSA = 4,
        P2K_SENSOR_TSA = 5,
        P2K_SENSOR_CB_BV_THALES = 6,
        P2K_SENSOR_CB_BV_SIEMENS = 7,
        P2K_SENSOR_CB_BV_FLATPANEL = 8,
        P2K_SENSOR_XG_FP_HAMAMATSU = 9,
        P2K_SENSOR_CB_BV_SIEMENS_II = 10,
        P2K_SENSOR_EO_FP_HAMAMATSU = 11,
        P2K_SENSOR_EO_FF_AJATSNAP150 = 12,
        /// <summary>
        /// This sentinel sits one past the last real sensor, which is 12. A new sensor goes before
        /// it, and this value is raised so it stays last.
        /// </summary>
        P2K_SENSOR_TYPE_LAST = 13,
    }
}
