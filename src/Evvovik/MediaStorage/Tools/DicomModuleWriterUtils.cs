/*
 * Writes acquisition attributes from a dictionary of string values. X-ray media get exposure
 * values. Raster images get laterality and patient orientation, and other media get a device
 * serial number. Missing keys become empty strings through Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaStorage.Tools
{
    internal static class DicomModuleWriterUtils
    {
        internal static void SetXRayAcquisitionModuleAttributes(this DicomWriter dicomWriter,
            Dictionary<string, string> dicomTags, bool isRasterimage = true, bool isXRay = true)
        {
            // Exposure values are written for raster and non-raster X-ray media alike; an absent
            // key writes an empty value.
            if (isXRay)
            {
                dicomWriter.SetStringValue(0x18, 0x0060, Find(dicomTags, "XRayTubeVoltage"));
                dicomWriter.SetStringValue(0x18, 0x1151, Find(dicomTags, "XRayTubeCurrent"));
                dicomWriter.SetStringValue(0x18, 0x1150, Find(dicomTags, "ExposureTime"));
                dicomWriter.SetStringValue(0x18, 0x115E, Find(dicomTags, "ImageAreaDoseProduct"));
            }

            if (isRasterimage)
            {
                // Element 98 (0x62) is Image Laterality, used for X-ray; 96 (0x60) is Laterality.
                // Page keeps only the characters R, L, B and U, and an empty result or a missing
                // key writes 'B'; for example 'R1' gives 'R' and 'x' gives 'B'.
                var offset = isXRay ? 98 : 96;
                if (dicomTags.ContainsKey("Page"))
                {
                    var page = dicomTags["Page"];
                    page = Regex.Replace(page, "[^RLBU]", string.Empty);

                    dicomWriter.SetStringValue(0x20, (ushort)offset, page.IsNotNullOrEmpty() ? page : "B");
                }
                else
                    dicomWriter.SetStringValue(0x20, (ushort)offset, "B");

                if (dicomTags.ContainsKey("Orientation"))
                {
                    var orientation = dicomTags["Orientation"];
                    // Orientation keeps only A, P, R, L, H and F. Exactly two letters are joined
                    // with the DICOM backslash value separator, so 'AL' gives 'A\L'; other lengths
                    // are written as filtered. A missing key writes two blank values.
                    orientation = Regex.Replace(orientation, "[^APRLHF]", string.Empty);
                    if (orientation.Count() == 2)
                        orientation = orientation[0] + @"\" + orientation[1];
                    dicomWriter.SetStringValue(0x20, 0x0020, orientation);
                }
                else
                    dicomWriter.SetStringValue(0x20, 0x0020, @" \ ");
            }
            else
            {
                var deviceSerial = Find(dicomTags, "DeviceSerial");
                var cameraSerial = Find(dicomTags, "CameraSerial");
                // The camera serial is used only when the device serial is missing or empty.
                dicomWriter.DicomRadiation.DeviceSerialNumber = deviceSerial.IsNullOrEmpty() ? cameraSerial : deviceSerial;
            }
        }

        /// <summary>
        /// Requires a non-null dictionary; a missing key gives an empty string instead of an
        /// exception.
        /// </summary>
        private static string Find(Dictionary<string, string> dicomTags, string key)
        {
            return !dicomTags.ContainsKey(key) ? string.Empty : dicomTags[key];
        }
    }
}
