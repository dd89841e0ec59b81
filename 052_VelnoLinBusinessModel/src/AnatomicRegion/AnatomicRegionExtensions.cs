using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    public static class AnatomicRegionExtensions
    {
        public static IReadOnlyCollection<IAnatomicRegion> ToAnatomicRegions(
            this IEnumerable<string> classicRegions, bool isDentalSchemaFdi)
        {
            // ToList forces every string to be converted at once, so one bad entry throws here
            // instead of during later enumeration. Returns an empty list for an empty input.
            return classicRegions.Select(classicRegion => CreateFromString(classicRegion, isDentalSchemaFdi))
                .ToList();
        }

        public static ClassicRegionCollection ToClassicRegionCollection(
            this IEnumerable<IAnatomicRegion> anatomicRegions)
        {
            // Each region is reduced to its LogicalName and then to its number string, so any
            // region whose name is not a tooth makes the whole conversion throw before SafeBuild
            // runs.
            var enumerable = from anatomicRegion in anatomicRegions
                select anatomicRegion.LogicalName
                into logicalName
                select EnumToClassicRegion(logicalName)
                into classicRegion
                select classicRegion;

            // The list is fully materialized first so that a conversion exception surfaces here
            // and not later during enumeration inside SafeBuild.
            return ClassicRegionCollection.SafeBuild(enumerable.ToList());
        }

        /// <summary>
        /// Throws if region can be neither read as a tooth number nor parsed as an
        /// AnatomicRegionName.
        /// </summary>
        public static AnatomicRegion CreateFromString(string region, bool isDentalSchemaFdi)
        {
            // The display name comes from localizing the raw input string under the chosen schema,
            // while the region name comes from parsing it; both read the same string, so "11"
            // gives T11 together with its localized label.
            return new AnatomicRegion(GetAnatomicRegionName(region),
                $"{region.Localize(isDentalSchemaFdi)}");
        }

        private static AnatomicRegionName GetAnatomicRegionName(object region)
        {
            // IsValid decides the path: a passing string goes only to the tooth-number switch and
            // never falls back to the enum name parse below, so it must not accept strings that
            // are really enum names.
            if (region?.ToString().IsValid() is true)
            {
                return ClassicRegionToEnum(region);
            }

            // Fallback for a string that is not IsValid, matched against an AnatomicRegionName
            // member name such as "T11". Enum.TryParse also accepts digit strings as the
            // underlying value, so a digit string reaching here could map to whatever member has
            // that value.
            if (Enum.TryParse(region?.ToString(), out AnatomicRegionName anatomicRegionName))
            {
                return anatomicRegionName;
            }

            // Thrown for null and for strings that neither path understands.
            throw new ElbeRo();
        }

        private static AnatomicRegionName ClassicRegionToEnum(object toothString)
        {
            int toothNumber;

            // toothString is only dereferenced after the null-conditional check has passed, so the
            // second ToString call cannot see null.
            if (toothString?.ToString().IsValid() is true && int.TryParse(toothString.ToString(), out toothNumber))
            {
                // Adult teeth are quadrants 1 to 4 with positions 1 to 8, giving 11 to 48; child
                // teeth are quadrants 5 to 8 with positions 1 to 5, giving 51 to 85.
                switch (toothNumber)
                {
                    case 11:
                        return AnatomicRegionName.T11;
                    case 12:
                        return AnatomicRegionName.T12;
                    case 13:
                        return AnatomicRegionName.T13;
                    case 14:
                        return AnatomicRegionName.T14;
                    case 15:
                        return AnatomicRegionName.T15;
                    case 16:
                        return AnatomicRegionName.T16;
                    case 17:
                        return AnatomicRegionName.T17;
                    case 18:
                        return AnatomicRegionName.T18;
                    case 21:
                        return AnatomicRegionName.T21;
                    case 22:
                        return AnatomicRegionName.T22;
                    case 23:
                        return AnatomicRegionName.T23;
                    case 24:
                        return AnatomicRegionName.T24;
                    case 25:
                        return AnatomicRegionName.T25;
                    case 26:
                        return AnatomicRegionName.T26;
                    case 27:
                        return AnatomicRegionName.T27;
                    case 28:
                        return AnatomicRegionName.T28;
                    case 31:
                        return AnatomicRegionName.T31;
                    case 32:
                        return AnatomicRegionName.T32;
                    case 33:
                        return AnatomicRegionName.T33;
                    case 34:
                        return AnatomicRegionName.T34;
                    case 35:
                        return AnatomicRegionName.T35;
                    case 36:
                        return AnatomicRegionName.T36;
                    case 37:
                        return AnatomicRegionName.T37;
                    case 38:
                        return AnatomicRegionName.T38;
                    case 41:
                        return AnatomicRegionName.T41;
                    case 42:
                        return AnatomicRegionName.T42;
                    case 43:
                        return AnatomicRegionName.T43;
                    case 44:
                        return AnatomicRegionName.T44;
                    case 45:
                        return AnatomicRegionName.T45;
                    case 46:
                        return AnatomicRegionName.T46;
                    case 47:
                        return AnatomicRegionName.T47;
                    case 48:
                        return AnatomicRegionName.T48;
                    case 51:
                        return AnatomicRegionName.T51;
                    case 52:
                        return AnatomicRegionName.T52;
                    case 53:
                        return AnatomicRegionName.T53;
                    case 54:
                        return AnatomicRegionName.T54;
                    case 55:
                        return AnatomicRegionName.T55;
                    case 61:
                        return AnatomicRegionName.T61;
                    case 62:
                        return AnatomicRegionName.T62;
                    case 63:
                        return AnatomicRegionName.T63;
                    case 64:
                        return AnatomicRegionName.T64;
                    case 65:
                        return AnatomicRegionName.T65;
                    case 71:
                        return AnatomicRegionName.T71;
                    case 72:
                        return AnatomicRegionName.T72;
                    case 73:
                        return AnatomicRegionName.T73;
                    case 74:
                        return AnatomicRegionName.T74;
                    case 75:
                        return AnatomicRegionName.T75;
                    case 81:
                        return AnatomicRegionName.T81;
                    case 82:
                        return AnatomicRegionName.T82;
                    case 83:
                        return AnatomicRegionName.T83;
                    case 84:
                        return AnatomicRegionName.T84;
                    case 85:
                        return AnatomicRegionName.T85;
                }
            }
            else
            {
                // Null or failing the IsValid check lands here, and this message differs from the
                // one for an unknown number, which helps tell the two cases apart.
                throw new FenterixInvalidOperationException("No valid classic region given");
            }

            // Reached only for a parsable number the switch does not list, for example 19, 56 or
            // 99; the gaps between quadrants (such as 19, 20 and 29) are not tooth numbers here.
            throw new FenterixInvalidOperationException();
        }

        private static string EnumToClassicRegion(AnatomicRegionName regionEnum)
        {
            var asString = EnumToClassicRegionSafe(regionEnum);
            // The empty string from EnumToClassicRegionSafe is the sentinel for a name without a
            // tooth number, so every case added there must return a non-empty string.
            if (asString == string.Empty)
            {
                throw new FenterixInvalidOperationException(
                    $"Only {nameof(AnatomicRegionName)}s representing tooth numbers can be converted to classic regions.");
            }

            return asString;
        }

        /// <summary>
        /// Returns string.Empty instead of throwing, so callers can test for a tooth number without
        /// catching. Must stay the exact inverse of ClassicRegionToEnum: T11 gives "11", and "11"
        /// gives T11 again.
        /// </summary>
        private static string EnumToClassicRegionSafe(AnatomicRegionName regionName)
        {
            switch (regionName)
            {
                case AnatomicRegionName.T11:
                    return "11";
                case AnatomicRegionName.T12:
                    return "12";
                case AnatomicRegionName.T13:
                    return "13";
                case AnatomicRegionName.T14:
                    return "14";
                case AnatomicRegionName.T15:
                    return "15";
                case AnatomicRegionName.T16:
                    return "16";
                case AnatomicRegionName.T17:
                    return "17";
                case AnatomicRegionName.T18:
                    return "18";
                case AnatomicRegionName.T21:
                    return "21";
                case AnatomicRegionName.T22:
                    return "22";
                case AnatomicRegionName.T23:
                    return "23";
                case AnatomicRegionName.T24:
                    return "24";
                case AnatomicRegionName.T25:
                    return "25";
                case AnatomicRegionName.T26:
                    return "26";
                case AnatomicRegionName.T27:
                    return "27";
                case AnatomicRegionName.T28:
                    return "28";
                case AnatomicRegionName.T31:
                    return "31";
                case AnatomicRegionName.T32:
                    return "32";
                case AnatomicRegionName.T33:
                    return "33";
                case AnatomicRegionName.T34:
                    return "34";
                case AnatomicRegionName.T35:
                    return "35";
                case AnatomicRegionName.T36:
                    return "36";
                case AnatomicRegionName.T37:
                    return "37";
                case AnatomicRegionName.T38:
                    return "38";
                case AnatomicRegionName.T41:
                    return "41";
                case AnatomicRegionName.T42:
                    return "42";
                case AnatomicRegionName.T43:
                    return "43";
                case AnatomicRegionName.T44:
                    return "44";
                case AnatomicRegionName.T45:
                    return "45";
                case AnatomicRegionName.T46:
                    return "46";
                case AnatomicRegionName.T47:
                    return "47";
                case AnatomicRegionName.T48:
                    return "48";
                case AnatomicRegionName.T51:
                    return "51";
                case AnatomicRegionName.T52:
                    return "52";
                case AnatomicRegionName.T53:
                    return "53";
                case AnatomicRegionName.T54:
                    return "54";
                case AnatomicRegionName.T55:
                    return "55";
                case AnatomicRegionName.T61:
                    return "61";
                case AnatomicRegionName.T62:
                    return "62";
                case AnatomicRegionName.T63:
                    return "63";
                case AnatomicRegionName.T64:
                    return "64";
                case AnatomicRegionName.T65:
                    return "65";
                case AnatomicRegionName.T71:
                    return "71";
                case AnatomicRegionName.T72:
                    return "72";
                case AnatomicRegionName.T73:
                    return "73";
                case AnatomicRegionName.T74:
                    return "74";
                case AnatomicRegionName.T75:
                    return "75";
                case AnatomicRegionName.T81:
                    return "81";
                case AnatomicRegionName.T82:
                    return "82";
                case AnatomicRegionName.T83:
                    return "83";
                case AnatomicRegionName.T84:
                    return "84";
                case AnatomicRegionName.T85:
                    return "85";
                default:
                    return string.Empty;
            }
        }
    }
}
