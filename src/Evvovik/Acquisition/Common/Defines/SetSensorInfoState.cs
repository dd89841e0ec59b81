/*
 * Internal result codes for setting sensor info: 1 is success and 2 to 6 are errors, so zero names
 * no member.
 */
namespace Evvovik.Acquisition.Common.Defines
{
    internal enum SetSensorInfoState 
    {
        SSI_OK = 1,
        SSI_ERR_WRITE_FAILED = 2,
        SSI_ERR_INDEX_INVALID = 3,
        SSI_ERR_MAN_ID_INVALID = 4,
        SSI_ERR_SENSOR_ID_INVALID = 5,
        SSI_ERR_SINFO_DATA_INVALID = 6,
    }
}
