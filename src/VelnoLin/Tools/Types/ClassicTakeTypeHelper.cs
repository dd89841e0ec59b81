using System.Linq;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Reads the classic take type: the region (two characters, such as the FDI tooth number "45", "05" for a
    /// panorama program or "1 " for a volume) followed by the type (two characters, such as "XI" for an intraoral
    /// X-ray, "XP" for a panorama or "XV" for a volume). A string of at most two characters is a type alone.
    /// </summary>
    public static class ClassicTakeTypeHelper
    {
        private const int TypeLength = 2;

        /// <summary>
        /// The intraoral types, whose region is a tooth.
        /// </summary>
        private static readonly string[] ToothTypes = { "XI", "VI", "VC" };

        /// <summary>
        /// The type: the last two characters; an empty string for null.
        /// </summary>
        public static string GetType(string classicTakeType)
        {
            if (string.IsNullOrEmpty(classicTakeType))
            {
                return string.Empty;
            }

            return classicTakeType.Length <= TypeLength ? classicTakeType : classicTakeType.Substring(classicTakeType.Length - TypeLength);
        }

        /// <summary>
        /// The region: all before the last two characters; an empty string when there is none.
        /// </summary>
        public static string GetRegio(string classicTakeType)
        {
            if (string.IsNullOrEmpty(classicTakeType) || classicTakeType.Length <= TypeLength)
            {
                return string.Empty;
            }

            return classicTakeType.Substring(0, classicTakeType.Length - TypeLength);
        }

        /// <summary>
        /// A type or region part as read from a file: without NUL characters, and null when nothing but white space is left.
        /// </summary>
        public static string SanitizeTakeTypePart(string takeTypePart)
        {
            var sanitized = takeTypePart?.Replace("\0", string.Empty);
            return string.IsNullOrWhiteSpace(sanitized) ? null : sanitized;
        }

        /// <summary>
        /// True for the intraoral types, whose region is a tooth number.
        /// </summary>
        public static bool IsToothType(string type)
        {
            return ToothTypes.Contains(type);
        }

        /// <summary>
        /// The tooth number (FDI) that a tooth type's region names; null for other types and for invalid tooth numbers.
        /// </summary>
        public static string TryGetToothNumberFromTakeTypeAndRegio(string type, string regio)
        {
            return IsToothType(type) && ToothString.IsValid(regio) ? regio : null;
        }

        /// <summary>
        /// The kind of image that the type's first character names: "X" an X-ray; Empty for no type.
        /// </summary>
        public static PrimaryAcquisitionType GetPrimaryAcquisitionType(string classicTakeType)
        {
            var type = GetType(classicTakeType).Trim();
            if (type.Length == 0)
            {
                return PrimaryAcquisitionType.Empty;
            }

            return type[0] == 'X' ? PrimaryAcquisitionType.XRay : PrimaryAcquisitionType.Other;
        }

        /// <summary>
        /// The X-ray subtype that the type's second character names ("XP" panorama, "XC" ceph, "XS" sagittal, "XI"
        /// intraoral, "XV" volume); Anything for an X-ray without subtype, Empty for no type, Other for the rest.
        /// </summary>
        public static SecondaryAcquisitionType GetSecondaryAcquisitionType(string classicTakeType)
        {
            var type = GetType(classicTakeType).Trim();
            if (type.Length == 0)
            {
                return SecondaryAcquisitionType.Empty;
            }

            if (GetPrimaryAcquisitionType(classicTakeType) != PrimaryAcquisitionType.XRay)
            {
                return SecondaryAcquisitionType.Other;
            }

            switch (type.Length == 1 ? ' ' : type[1])
            {
                case ' ': return SecondaryAcquisitionType.Anything;
                case 'P': return SecondaryAcquisitionType.ExtraoralPanorama;
                case 'C': return SecondaryAcquisitionType.ExtraoralCeph;
                case 'S': return SecondaryAcquisitionType.ExtraoralSagital;
                case 'I': return SecondaryAcquisitionType.Intraoral;
                case 'V': return SecondaryAcquisitionType.Volume;
                default: return SecondaryAcquisitionType.Other;
            }
        }
    }
}
