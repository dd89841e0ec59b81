/*
 * Resolves classic take-type codes to dotted logical media names through two parallel switch
 * tables. The Try method returns null when it cannot resolve a code. The Get method wraps it and
 * throws instead. Both methods give a fixed name for most codes, but three panorama codes get
 * their name from xRayParams. The base-name method uses its own table with fixed names only and
 * falls back to "Image" rather than null. For codes longer than two characters that match no case,
 * both tables pass the code through ClassicTakeTypeHelper.GetType and look up the result again.
 */
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Maps classic take-type codes to logical media names.
    /// </summary>
    public static class DDMediaTypeConverter
    {
        /// <summary>
        /// Returns a logical name for ClassicTakeTypes
        /// </summary>
        public static string GetLogicalNameForClassicTakeType(string takeType)
        {
            // Passes empty X-ray params, so panorama codes resolve with no parameters.
            string specificLogicalName = TryGetLogicalNameForClassicTakeType(takeType, string.Empty);
            // A null result covers three inputs: unknown two-letter codes, blank input, and longer
            // codes whose helper mapping still resolves to nothing.
            if (specificLogicalName == null)
            {
                // The message holds the caller's original text, because this method's takeType is
                // never upper-cased or trimmed.
                throw new FenterixNotSupportedException("No LogicalName found for take type = " + takeType);
            }

            // A value returned from here is never null, so callers need no null check.
            return specificLogicalName;
        }

        /// <summary>
        /// xRayParams is read only for 01XP, 02XP and 10XP, and it is passed unchanged into the
        /// recursive lookup in the default branch.
        /// </summary>
        public static string TryGetLogicalNameForClassicTakeType(string takeType, string xRayParams)
        {
            // Null, empty or whitespace input returns null instead of throwing.
            if (string.IsNullOrWhiteSpace(takeType))
                return null;

            // Upper-cases the code so lookups ignore case; with an empty set, TrimStart removes
            // leading whitespace.
            takeType = takeType.ToUpper().TrimStart(new char[] { });

            // Matching is exact and ordinal on the upper-cased code. Only leading whitespace was
            // removed, so "XI " keeps its trailing space and misses "XI". Because it is three
            // characters long, it goes to the helper mapping in the default branch.
            switch (takeType)
            {
                // The two-character codes return category names that the four-character codes
                // below refine. For example, XP returns the parent name of the 12XP result.
                case "??":
                    return "Image2D";
                case "XI":
                    return "XRay2D.Intraoral";
                case "XS":
                    return "XRay2D.Extraoral.Transversal";
                case "XP":
                    return "XRay2D.Extraoral.Panorama";
                case "XC":
                    return "XRay2D.Extraoral.Ceph";
                case "XV":
                    return "XRay3D.Volume";
                case "X?":
                    return "XRay2D";
                case "VI":
                    return "Image2D.Intraoral";
                case "VC":
                    return "Image2D.Intraoral.CADCAM";
                case "VF":
                    return "FS.Projection";
                case "V?":
                    return "Image2D.ColorPhoto";
                // CBCT Volume
                case "1 XV":
                    // Each volume code maps to a distinct MainVolume suffix. The same table
                    // appears in the base-name method, so a change here needs the matching change
                    // there.
                    return "XRay3D.MainVolume.VO1";
                case "2 XV":
                    return "XRay3D.MainVolume.VO2";
                case "4 XV":
                    return "XRay3D.MainVolume.VO4";
                case "5 XV":
                    return "XRay3D.MainVolume.VO5";
                case "G2XV":
                    return "XRay3D.MainVolume.VOG";
                case "1NXV":
                    return "XRay3D.MainVolume.VO11";
                case "2NXV":
                    return "XRay3D.MainVolume.VO12";
                case "3NXV":
                    return "XRay3D.MainVolume.VO13";
                case "4NXV":
                    return "XRay3D.MainVolume.VO14";
                case "5NXV":
                    return "XRay3D.MainVolume.VO15";
                case "1FXV":
                    return "XRay3D.MainVolume.VO21";
                case "2FXV":
                    return "XRay3D.MainVolume.VO22";
                case "3FXV":
                    return "XRay3D.MainVolume.VO23";
                case "4FXV":
                    return "XRay3D.MainVolume.VO24";
                case "5FXV":
                    return "XRay3D.MainVolume.VO25";

                // These panorama codes depend on xRayParams; the base-name method below maps them
                // to fixed names.
                case "01XP":
                    return XRayParamsExtensions.GetPanoramaLogicalName(PanoramaType.P1, xRayParams);
                case "02XP":
                    return XRayParamsExtensions.GetPanoramaLogicalName(PanoramaType.P2, xRayParams);
                case "10XP":
                    return XRayParamsExtensions.GetPanoramaLogicalName(PanoramaType.P10, xRayParams);
                case "12XP":
                    // 12XP has no parameter-dependent variant, unlike 01XP, 02XP and 10XP, so it
                    // returns a fixed name in both methods.
                    return "XRay2D.Extraoral.Panorama.P12";
                case "06XP":
                    // The code digits do not follow the name suffixes: 06XP gives TMJ11 and 04XP
                    // gives TMJ3. Each case has to stay an explicit pair and cannot be derived
                    // from the digits.
                    return "XRay2D.Extraoral.Panorama.TMJ11";
                case "07XP":
                    return "XRay2D.Extraoral.Panorama.TMJ21";
                case "04XP":
                    return "XRay2D.Extraoral.Panorama.TMJ3";
                case "05XP":
                    return "XRay2D.Extraoral.Panorama.TMJ4";
                case "08XP":
                    return "XRay2D.Extraoral.Panorama.TMJ5";
                case "09XP":
                    return "XRay2D.Extraoral.Panorama.TMJ6";
                case "13XP":
                    return "XRay2D.Extraoral.Panorama.S1";
                case "03XP":
                    return "XRay2D.Extraoral.Panorama.S2";
                case "16XP":
                    return "XRay2D.Extraoral.Panorama.MS1";
                // Ceph codes map digit for digit, from 01XC to C1 through 04XC to C4.
                case "01XC":
                    return "XRay2D.Extraoral.Ceph.C1";
                case "02XC":
                    return "XRay2D.Extraoral.Ceph.C2";
                case "03XC":
                    return "XRay2D.Extraoral.Ceph.C3";
                case "04XC":
                    return "XRay2D.Extraoral.Ceph.C4";
                // This branch is reached by any code not listed, including four-character codes
                // that look like the ones above.
                default:

                    // Longer codes are mapped through ClassicTakeTypeHelper and looked up again;
                    // the recursion ends only if that mapping yields a known or short code.
                    if (takeType.Length > 2)
                    {
                        // archive types like "GMIX" can only be Classic
                        return TryGetLogicalNameForClassicTakeType(ClassicTakeTypeHelper.GetType(takeType), xRayParams);
                    }

                    // Unknown two-letter codes give null here, while the Get method throws.
                    return null;
            }
        }

        /// <summary>
        /// Returns a base logical name for ClassicTakeTypes
        /// </summary>
        public static string GetBaseLogicalNameForClassicTakeTypeOrder(string takeType)
        {
            // Case-insensitive like the Try variant, but with no null or whitespace guard.
            takeType = takeType.ToUpper().TrimStart(new char[] { });

            // This table needs no xRayParams, so the result depends only on takeType. Short codes
            // never produce null here, unlike the Try variant.
            switch (takeType)
            {
                // Some base names differ from the Try variant, e.g. "??", "X?" and "V?" map to
                // broader names.
                case "??":
                    // "??" gives the same name as the fallback below, so the result cannot tell
                    // "??" apart from an unknown short code.
                    return "Image";
                case "XI":
                    return "XRay2D.Intraoral";
                case "XS":
                    return "XRay2D.Extraoral.Transversal";
                case "XP":
                    return "XRay2D.Extraoral.Panorama";
                case "XC":
                    return "XRay2D.Extraoral.Ceph";
                case "XV":
                    return "XRay3D.Volume";
                case "X?":
                    // "X?" maps to "XRay" here, while the Try variant returns "XRay2D".
                    return "XRay";
                case "VI":
                    return "Image2D.Intraoral";
                case "VC":
                    return "Image2D.Intraoral.CADCAM";
                case "VF":
                    return "FS.Projection";
                case "V?":
                    // "V?" maps to "Photo" here, while the Try variant returns
                    // "Image2D.ColorPhoto".
                    return "Photo";
                // CBCT Volume
                case "1 XV":
                    // The volume names match the Try variant one for one, and the two tables have
                    // to be kept in step.
                    return "XRay3D.MainVolume.VO1";
                case "2 XV":
                    return "XRay3D.MainVolume.VO2";
                case "4 XV":
                    return "XRay3D.MainVolume.VO4";
                case "5 XV":
                    return "XRay3D.MainVolume.VO5";
                case "G2XV":
                    return "XRay3D.MainVolume.VOG";
                case "1NXV":
                    return "XRay3D.MainVolume.VO11";
                case "2NXV":
                    return "XRay3D.MainVolume.VO12";
                case "3NXV":
                    return "XRay3D.MainVolume.VO13";
                case "4NXV":
                    return "XRay3D.MainVolume.VO14";
                case "5NXV":
                    return "XRay3D.MainVolume.VO15";
                case "1FXV":
                    return "XRay3D.MainVolume.VO21";
                case "2FXV":
                    return "XRay3D.MainVolume.VO22";
                case "3FXV":
                    return "XRay3D.MainVolume.VO23";
                case "4FXV":
                    return "XRay3D.MainVolume.VO24";
                case "5FXV":
                    return "XRay3D.MainVolume.VO25";

                case "01XP":
                    // The Try variant asks GetPanoramaLogicalName for this code, but here it
                    // always gives the plain P1 name, whatever parameters the take had.
                    return "XRay2D.Extraoral.Panorama.P1";
                case "02XP":
                    return "XRay2D.Extraoral.Panorama.P2";
                case "10XP":
                    return "XRay2D.Extraoral.Panorama.P10";
                case "12XP":
                    return "XRay2D.Extraoral.Panorama.P12";
                case "06XP":
                    return "XRay2D.Extraoral.Panorama.TMJ11";
                case "07XP":
                    return "XRay2D.Extraoral.Panorama.TMJ21";
                case "04XP":
                    return "XRay2D.Extraoral.Panorama.TMJ3";
                case "05XP":
                    return "XRay2D.Extraoral.Panorama.TMJ4";
                case "08XP":
                    return "XRay2D.Extraoral.Panorama.TMJ5";
                case "09XP":
                    return "XRay2D.Extraoral.Panorama.TMJ6";
                case "13XP":
                    return "XRay2D.Extraoral.Panorama.S1";
                case "03XP":
                    return "XRay2D.Extraoral.Panorama.S2";
                case "16XP":
                    return "XRay2D.Extraoral.Panorama.MS1";
                case "01XC":
                    return "XRay2D.Extraoral.Ceph.C1";
                case "02XC":
                    return "XRay2D.Extraoral.Ceph.C2";
                case "03XC":
                    return "XRay2D.Extraoral.Ceph.C3";
                case "04XC":
                    return "XRay2D.Extraoral.Ceph.C4";
                // If ClassicTakeTypeHelper.GetType returns another unmatched code longer than two
                // characters, this method calls itself again with it. Whether the recursion stops
                // depends on what that helper returns.
                default:

                    // Longer codes are mapped through ClassicTakeTypeHelper and looked up again.
                    if (takeType.Length > 2)
                    {
                        // archive types like "GMIX" can only be Classic
                        return GetBaseLogicalNameForClassicTakeTypeOrder(ClassicTakeTypeHelper.GetType(takeType));
                    }

                    // Short and blank inputs end here. For example, "  " trims to "", which has
                    // length 0 and returns "Image", whereas the Try variant returns null for the
                    // same input.
                    return "Image";
            }
        }
    }

}
