using System;

namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Hardware set types of the first defines version. Unknown to THREEDEE keep the numbers of
    /// the current enum, because the migration casts between the two by value; SndHvLv_NewCU has
    /// no current counterpart and is migrated as Unknown.
    /// </summary>
    [Serializable()]
    public enum HARDWARE_SET_TYPE { Unknown = 1, PAN, CEPH, THREEDEE, SndHvLv_NewCU };

    /// <summary>
    /// Hardware component types, numbered like the current enum.
    /// </summary>
    [Serializable()]
    public enum HARDWARE_COMPONENT_TYPE { Unknown = 1, Sensor, Diaphragm, Tube, Generator };

    /// <summary>
    /// Device families; the migration maps each to the plug-in guid of its device driver.
    /// </summary>
    [Serializable()]
    public enum DEVICE_TYPE { DEVICE_TYPE_OP_SL, DEVICE_TYPE_OP_XG, DEVICE_TYPE_OP_XG_3D, DEVICE_TYPE_OP_CB };

    /// <summary>
    /// Technologies a device reports in its capabilities. XmlSerializer stores them by name. The
    /// P2K_SENSOR_TECH names are the sensor ranges the current Device tests: the two pan sensors
    /// (Ajat, Hamamatsu) and the two TDI ceph sensors are consecutive values.
    /// </summary>
    [Serializable()]
    public enum DEVICE_TECHNOLOGY_DESCRIPTION
    {
        P2K_DEVICE_TECHNOLOGY_INVALID,
        P2K_DEVICE_TECHNOLOGY_XRAY,
        P2K_PAN_AJAT_SCX3000,
        P2K_PAN_HC_SCX1000,
        P2K_CEPH_TDI_CX920,
        P2K_CEPH_TDI_CX1314,
        P2K_VOL3D_TECHNOLOGY_FIRST,
        P2K_SENSOR_TECH_PAN_SERIAL = P2K_PAN_AJAT_SCX3000,
        P2K_SENSOR_TECH_PAN_HAMAMATSU_AXONIX = P2K_PAN_HC_SCX1000,
        P2K_SENSOR_TECH_CEPH_TDI = P2K_CEPH_TDI_CX920
    };

    /// <summary>
    /// Generator appearance of a device; the invalid value is the default of a new DeviceCaps.
    /// </summary>
    [Serializable()]
    public enum DEVICE_APPEARANCE_DESCRIPTION { P2K_DEVICE_APPEARANCE_INVALID, P2K_DEVICE_APPEARANCE_SENIOR };

    /// <summary>
    /// Names of device ports; Unknown is the default a new DevicePort carries.
    /// </summary>
    [Serializable()]
    public enum DevicePortName { Unknown };

    /// <summary>
    /// Kind of an adjustment data set; shares the invalid marker value with ADJUSTMENT_PARAMS.
    /// </summary>
    [Serializable()]
    public enum DEVICE_ADJUSTMENT : long { P2K_EO_ADJCALIB_INVALID = 0xffffffff };

    /// <summary>
    /// Outcome of an adjustment; P2K_EO_ADJ_RESULT_FIRST is the start value of a new result.
    /// </summary>
    [Serializable()]
    public enum ADJUSTMENT_RESULT { P2K_EO_ADJ_RESULT_FIRST };

    [Serializable()]
    public enum CALIB_MAIN_TYPE { CALIB_MAIN_TYPE_UNKNOWN };

    [Serializable()]
    public enum CALIB_SUB_TYPE { CALIB_TYPE_UNKNOWN };

    /// <summary>
    /// Network function a NetworkInfoResult answers; InvalidFunction until one is set.
    /// </summary>
    [Serializable()]
    public enum NETWORK_FUNCTION { InvalidFunction };

    [Serializable()]
    public enum DATACONTAINER_TYPE { Unknown };

    [Serializable()]
    public enum DATACONTAINER_STATE { Unknown };

    /// <summary>
    /// Kind of file a DataPackage carries.
    /// </summary>
    [Serializable()]
    public enum FileType { Unknown };

    /// <summary>
    /// Interval of a quality check; a reference, so a check without one holds null.
    /// </summary>
    [Serializable()]
    public class Interval
    {
    }

    /// <summary>
    /// One target version of a device component, found by its index in ComponentInfo.GetVersion.
    /// </summary>
    [Serializable()]
    public class TargetVersion
    {
        public int VersionIndex { get; set; }
    }

    /// <summary>
    /// One entry of the version list a software update reports.
    /// </summary>
    [Serializable()]
    public class SwUpdateVersionInfo
    {
    }
}
