/*
 * Maps short X-ray parameter abbreviations to descriptive key names and returns any unknown
 * abbreviation unchanged. Matching is case sensitive, so "mA" and "kV" map to names, while the
 * lowercase keys in the first group are rejected with an InvalidDataException instead of being
 * passed through. A null input matches no case and comes back as null.
 */
using System.IO;

namespace Evvovik.MediaStorage.Tools
{
    internal class TiffMappings
    {
        public static string MapXRayParamAbbreviations(string abbr)
        {
            // One-letter and two-letter keys are distinct cases, so "S" maps to SequenceID while
            // "SS" and "SH" map to their own names.
            switch (abbr)
            {
                case "doseareaproduct":
                case "xrayduration":
                case "ma":
                case "kv":
                case "tripodposition":
                case "programid":
                    throw new InvalidDataException("Using TiffMappings for NgDevicePluginData image tag! Report this error to jsmith immediately!");

                // X-Ray Params 
                case "TXRay":
                    return "ExposureTime";
                case "mA":
                    return "XRayTubeCurrent";
                case "kV":
                    return "XRayTubeVoltage";
                case "SH":
                    return "TripodPosition";
                case "SW":
                    return "TempleWidth";
                case "SS":
                    return "ForheadBrace";
                case "Pg":
                    return "ProgramId";
                case "St":
                    return "TakeState";
                case "OF":
                    return "OverflowsEDCCam";
                case "UF":
                    return "UnderflowsEDCCam";
                case "Vm":
                    return "SoftwareVersion";
                case "Ca":
                    return "SensorId";
                case "S":
                    return "SequenceID";
                case "E":
                    return "AutoExposureControl";
                case "C":
                    return "CameraSerial";
                case "X":
                    return "DeviceSerial";
                case "J":
                    return "JawForm";
                case "A":
                    return "Anomaly";
                case "Q":
                    return "ScanSpeed";
                case "O":
                    return "Orientation";
                case "L":
                    return "Page";
                case "M":
                    return "LRMarking";
                case "Z":
                    return "ConstantZoom";
                case "W":
                    return "SuppressArtifacts";
                case "Aj":
                    return "AutoAdjust";

                // Because unknown keys pass through, a new abbreviation still produces a key, just
                // under its short form; for example, "Xy" stays "Xy".
                default:
                    return abbr;
            }
        }
    };
}
