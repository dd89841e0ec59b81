/*
 * Formats identifiers for the migration: a lowercase hex string of a hardware set's hash, and a
 * device id that joins the serial number to a fixed string chosen by device type.
 */
using System;
using Evvovik.Acquisition.Common.Defines;
using Evvovik.Acquisition.Common.DefinesCurrent;
using Evvovik.Acquisition.Common.Exceptions;
using Device = Evvovik.Acquisition.Common.DefinesCurrent.Device;
using HardwareSet = Evvovik.Acquisition.Common.DefinesCurrent.HardwareSet;


namespace Evvovik.EO2RawDataMigration
{
    public static class Utils
    {
        public static string GenerateHashFromHardwareSet(HardwareSet hardwareSet)
        {
            // A null set and a null hash both give an empty string rather than an exception.
            if (hardwareSet == null)
            {
                return "";
            }

            var patientHash = hardwareSet.GenerateHash();
            if (patientHash == null)
            {
                return "";
            }
            string s = string.Empty;

            // Two lowercase hex digits per byte, e.g. bytes 0x0A and 0xFF give "0aff".
            foreach (byte b in patientHash)
                s += string.Format("{0:x2}", b);

            return s;
        }

        public static string ExtractDeviceUid(Device device)
        {

            // Serial number, underscore, then the type's fixed string used as written; those
            // strings differ in letter case, so the results do too.
            return string.Format("{0}_{1}", device.SerialNumber, ConvertDeviceTypeIntoPluginGuid(device.DeviceType));
        }

        private static string ConvertDeviceTypeIntoPluginGuid(DEVICE_TYPE deviceType)
        {
            if (deviceType == DEVICE_TYPE.DEVICE_TYPE_OP_SL)
                return "b7b71f75-f771-4f72-8294-ec5f260abaec";

            if (deviceType == DEVICE_TYPE.DEVICE_TYPE_OP_XG)
                return "D00A07DC-7AED-11D7-BB6F-00E0292C9AA8";

            if (deviceType == DEVICE_TYPE.DEVICE_TYPE_OP_XG_3D)
                return "F1E0BA7A-2700-4087-AD4C-E9CF7C41D1C3";

            if (deviceType == DEVICE_TYPE.DEVICE_TYPE_OP_CB)
                return "BBDACF49-3A13-4494-AB47-AC92A7C69E29";


            // Any device type other than the four above ends here and throws
            // ItemNotFoundException.
            var faultText = String.Format("Unsupported devicetype {0} found", deviceType);

            throw new ItemNotFoundException(faultText);
        }
    }
}
