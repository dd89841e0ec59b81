/*
 * Holds 24 distinct string constants for order result types. The values are const and compiled
 * into callers, so any edit requires rebuilding every consumer, and matching is by exact string,
 * so case matters.
 */
using System;

namespace Evvovik.Acquisition.Common.Defines.Order
{
    [Serializable()]
    public static class OrderResultTypes
    {
        public const string NONE = "";
        /// <summary>
        /// Most values end in Result, but SERVICE_IMAGE, DEVICE_PROGRAM, IMAGE_CONTAINER,
        /// CALIBDATALIST_RESULT and GETREPORTLIST_RESULT do not, so that suffix cannot be used to
        /// recognise a result type.
        /// </summary>
        public const string SERVICE_IMAGE = "ServiceImage";
        public const string DEVICE_PROGRAM = "DeviceProgram";
        public const string SWUPDATE_RESULT = "SwUpdateResult";
        public const string GETDEVICESTATE_RESULT = "GetDeviceStateResult";
        public const string GETDEVICESTATELIST_RESULT = "GetDeviceStateListResult";
        public const string GETLASTIMAGEDETAILS_RESULT = "GetLastImageDetailsResult";
        public const string EOADJUSTDATA_RESULT = "EoAdjustDataResult";
        public const string NETWORKINFO_RESULT = "NetworkInfoResult";
        public const string NETWORKINFOLIST_RESULT = "NetworkInfoListResult";
        public const string GETDEVICELIST_RESULT = "GetDeviceListResult";
        public const string GETDEVICE_RESULT = "GetDeviceResult";
        public const string DEVICEINFO_RESULT = "DeviceInfoResult";
        public const string GETACQUISITIONSERVERLIST_RESULT = "GetAcquisitionServerListResult";
        public const string QUALITYCHECKDATA_RESULT = "QualityCheckDataResult";
        public const string ACCEPTANCEDATA_RESULT = "AcceptanceDataResult";
        public const string REPORTDATA_RESULT = "ReportDataResult";
        /// <summary>
        /// This value does not follow its constant's name: it reads GetCalibDataInfo rather than a
        /// list-result form, so look constants up by their string, not by guessing from the name.
        /// </summary>
        public const string CALIBDATALIST_RESULT = "GetCalibDataInfo";
        public const string QUALITYCHECKSIRONA3DRECO_RESULT = "QualityCheckEvvovik3DRecoResult";
        public const string QUALITYCHECKDIN68161RECO_RESULT = "QualityCheckDIN68161RecoResult";
        public const string IMAGE_CONTAINER = "ImageContainer";
        public const string GETDATACONTAINERS_RESULT = "GetDataContainersResult";
        public const string GETSENSORINFOLIST_RESULT = "GetSensorInfoListResult";
        public const string GETREPORTLIST_RESULT = "GetReportList";
    }
}
