/*
 * Converts between two-digit tooth-number strings and AnatomicRegionName values, in both
 * directions. Incoming strings go through CreateFromString. It parses them through
 * GetAnatomicRegionName and ClassicRegionToEnum, then pairs the result with a localized label.
 * Outgoing regions go through EnumToClassicRegion, which maps each LogicalName back to its
 * two-digit string. Both switch tables hold the same 52 tooth numbers, and each direction throws
 * on anything outside them. The class has no fields, so nothing is shared between calls.
 */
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
        /// <summary>
        /// Maps each string through CreateFromString with the same schema flag. ToList runs the
        /// conversion at once, so the first string that cannot be parsed throws here rather than
        /// when the caller enumerates. An empty input yields an empty list.
        /// </summary>
        public static IReadOnlyCollection<IAnatomicRegion> ToAnatomicRegions(
            this IEnumerable<string> classicRegions, bool isDentalSchemaFdi)
        {
            return classicRegions.Select(classicRegion => CreateFromString(classicRegion, isDentalSchemaFdi))
                .ToList();
        }

        /// <summary>
        /// Converts every region's LogicalName to its two-digit string and hands the whole list to
        /// ClassicRegionCollection.SafeBuild. ToList materializes the list first, so a single
        /// non-tooth LogicalName throws from EnumToClassicRegion before SafeBuild is ever called.
        /// </summary>
        public static ClassicRegionCollection ToClassicRegionCollection(
            this IEnumerable<IAnatomicRegion> anatomicRegions)
        {
            // The two into continuations only rename intermediate values, so the query equals
            // anatomicRegions.Select(r => EnumToClassicRegion(r.LogicalName)); for example,
            // regions holding Tooth11 and Tooth48 give "11" and "48".
            var enumerable = from anatomicRegion in anatomicRegions
                select anatomicRegion.LogicalName
                into logicalName
                select EnumToClassicRegion(logicalName)
                into classicRegion
                select classicRegion;

            return ClassicRegionCollection.SafeBuild(enumerable.ToList());
        }

        /// <summary>
        /// Arguments are evaluated left to right, so GetAnatomicRegionName runs first and can throw
        /// on an unsupported string before Localize is ever called.
        /// </summary>
        public static AnatomicRegion CreateFromString(string region, bool isDentalSchemaFdi)
        {
            // The display name comes from localizing the raw input string under the chosen schema,
            // while the region name comes from parsing it; both read the same string, so "11"
            // gives Tooth11 together with its localized label.
            return new AnatomicRegion(GetAnatomicRegionName(region),
                $"{region.Localize(isDentalSchemaFdi)}");
        }

        /// <summary>
        /// Takes object and works on its ToString(). For null, region?.ToString().IsValid()
        /// short-circuits to null, which is not true, and Enum.TryParse of null returns false, so a
        /// null input ends in FenterixNotSupportedException.
        /// </summary>
        private static AnatomicRegionName GetAnatomicRegionName(object region)
        {
            if (region?.ToString().IsValid() is true)
            {
                // A string that passes IsValid is committed to the numeric path. If it parses to a
                // number missing from the switch, such as 19, ClassicRegionToEnum throws instead
                // of falling through to the enum-name parse below.
                return ClassicRegionToEnum(region);
            }

            // Fallback for a string that is not IsValid, matched against an AnatomicRegionName
            // member name such as "Tooth11". Enum.TryParse also accepts digit strings as the
            // underlying value, so a digit string reaching here could map to whatever member has
            // that value.
            if (Enum.TryParse(region?.ToString(), out AnatomicRegionName anatomicRegionName))
            {
                return anatomicRegionName;
            }

            // Reached when the string neither passes IsValid nor parses as an AnatomicRegionName
            // name or value.
            throw new FenterixNotSupportedException();
        }

        /// <summary>
        /// Repeats the IsValid check because it accepts any object, then requires the text to parse
        /// as an int. With default settings int.TryParse also accepts forms like "011", "+11" or "
        /// 11"; if IsValid lets those through, they all land on Tooth11.
        /// </summary>
        private static AnatomicRegionName ClassicRegionToEnum(object toothString)
        {
            int toothNumber;

            // The && short-circuits, so toothString.ToString() inside int.TryParse runs only after
            // the null-conditional check has come out true.
            if (toothString?.ToString().IsValid() is true && int.TryParse(toothString.ToString(), out toothNumber))
            {
                // Only two-digit numbers appear. Tens digits 1 to 4 pair with units 1 to 8, and
                // tens digits 5 to 8 pair with units 1 to 5, giving 52 cases; 58 or 19 match
                // nothing and leave the switch.
                switch (toothNumber)
                {
                    case 11:
                        return AnatomicRegionName.Tooth11;
                    case 12:
                        return AnatomicRegionName.Tooth12;
                    case 13:
                        return AnatomicRegionName.Tooth13;
                    case 14:
                        return AnatomicRegionName.Tooth14;
                    case 15:
                        return AnatomicRegionName.Tooth15;
                    case 16:
                        return AnatomicRegionName.Tooth16;
                    case 17:
                        return AnatomicRegionName.Tooth17;
                    case 18:
                        return AnatomicRegionName.Tooth18;
                    case 21:
                        return AnatomicRegionName.Tooth21;
                    case 22:
                        return AnatomicRegionName.Tooth22;
                    case 23:
                        return AnatomicRegionName.Tooth23;
                    case 24:
                        return AnatomicRegionName.Tooth24;
                    case 25:
                        return AnatomicRegionName.Tooth25;
                    case 26:
                        return AnatomicRegionName.Tooth26;
                    case 27:
                        return AnatomicRegionName.Tooth27;
                    case 28:
                        return AnatomicRegionName.Tooth28;
                    case 31:
                        return AnatomicRegionName.Tooth31;
                    case 32:
                        return AnatomicRegionName.Tooth32;
                    case 33:
                        return AnatomicRegionName.Tooth33;
                    case 34:
                        return AnatomicRegionName.Tooth34;
                    case 35:
                        return AnatomicRegionName.Tooth35;
                    case 36:
                        return AnatomicRegionName.Tooth36;
                    case 37:
                        return AnatomicRegionName.Tooth37;
                    case 38:
                        return AnatomicRegionName.Tooth38;
                    case 41:
                        return AnatomicRegionName.Tooth41;
                    case 42:
                        return AnatomicRegionName.Tooth42;
                    case 43:
                        return AnatomicRegionName.Tooth43;
                    case 44:
                        return AnatomicRegionName.Tooth44;
                    case 45:
                        return AnatomicRegionName.Tooth45;
                    case 46:
                        return AnatomicRegionName.Tooth46;
                    case 47:
                        return AnatomicRegionName.Tooth47;
                    case 48:
                        return AnatomicRegionName.Tooth48;
                    case 51:
                        return AnatomicRegionName.Tooth51;
                    case 52:
                        return AnatomicRegionName.Tooth52;
                    case 53:
                        return AnatomicRegionName.Tooth53;
                    case 54:
                        return AnatomicRegionName.Tooth54;
                    case 55:
                        return AnatomicRegionName.Tooth55;
                    case 61:
                        return AnatomicRegionName.Tooth61;
                    case 62:
                        return AnatomicRegionName.Tooth62;
                    case 63:
                        return AnatomicRegionName.Tooth63;
                    case 64:
                        return AnatomicRegionName.Tooth64;
                    case 65:
                        return AnatomicRegionName.Tooth65;
                    case 71:
                        return AnatomicRegionName.Tooth71;
                    case 72:
                        return AnatomicRegionName.Tooth72;
                    case 73:
                        return AnatomicRegionName.Tooth73;
                    case 74:
                        return AnatomicRegionName.Tooth74;
                    case 75:
                        return AnatomicRegionName.Tooth75;
                    case 81:
                        return AnatomicRegionName.Tooth81;
                    case 82:
                        return AnatomicRegionName.Tooth82;
                    case 83:
                        return AnatomicRegionName.Tooth83;
                    case 84:
                        return AnatomicRegionName.Tooth84;
                    case 85:
                        return AnatomicRegionName.Tooth85;
                }
            }
            else
            {
                // Covers null, strings failing IsValid, and text that is not an integer, such as
                // "11a".
                throw new FenterixInvalidOperationException("No valid classic region given");
            }

            // Reached when the input parses as an integer but matches none of the 52 cases, for
            // example 19, 58 or 0. Having no message separates this case from the invalid-input
            // exception above.
            throw new FenterixInvalidOperationException();
        }

        /// <summary>
        /// Throwing counterpart of EnumToClassicRegionSafe, used by ToClassicRegionCollection. Any
        /// member the safe variant maps to string.Empty becomes an exception here instead.
        /// </summary>
        internal static string EnumToClassicRegion(AnatomicRegionName regionEnum)
        {
            var asString = EnumToClassicRegionSafe(regionEnum);
            // An empty string is the only marker for a non-tooth member, because every tooth case
            // returns a two-character string.
            if (asString == string.Empty)
            {
                throw new FenterixInvalidOperationException(
                    $"Only {nameof(AnatomicRegionName)}s representing tooth numbers can be converted to classic regions.");
            }

            return asString;
        }

        /// <summary>
        /// Returns string.Empty instead of throwing, so callers can test for a tooth number without
        /// catching. Must stay the exact inverse of ClassicRegionToEnum: Tooth11 gives "11", and "11"
        /// gives Tooth11 again.
        /// </summary>
        private static string EnumToClassicRegionSafe(AnatomicRegionName regionName)
        {
            // Each case mirrors a case in ClassicRegionToEnum. A new tooth member must be added to
            // both switches, or one direction of the conversion will reject it.
            switch (regionName)
            {
                case AnatomicRegionName.Tooth11:
                    return "11";
                case AnatomicRegionName.Tooth12:
                    return "12";
                case AnatomicRegionName.Tooth13:
                    return "13";
                case AnatomicRegionName.Tooth14:
                    return "14";
                case AnatomicRegionName.Tooth15:
                    return "15";
                case AnatomicRegionName.Tooth16:
                    return "16";
                case AnatomicRegionName.Tooth17:
                    return "17";
                case AnatomicRegionName.Tooth18:
                    return "18";
                case AnatomicRegionName.Tooth21:
                    return "21";
                case AnatomicRegionName.Tooth22:
                    return "22";
                case AnatomicRegionName.Tooth23:
                    return "23";
                case AnatomicRegionName.Tooth24:
                    return "24";
                case AnatomicRegionName.Tooth25:
                    return "25";
                case AnatomicRegionName.Tooth26:
                    return "26";
                case AnatomicRegionName.Tooth27:
                    return "27";
                case AnatomicRegionName.Tooth28:
                    return "28";
                case AnatomicRegionName.Tooth31:
                    return "31";
                case AnatomicRegionName.Tooth32:
                    return "32";
                case AnatomicRegionName.Tooth33:
                    return "33";
                case AnatomicRegionName.Tooth34:
                    return "34";
                case AnatomicRegionName.Tooth35:
                    return "35";
                case AnatomicRegionName.Tooth36:
                    return "36";
                case AnatomicRegionName.Tooth37:
                    return "37";
                case AnatomicRegionName.Tooth38:
                    return "38";
                case AnatomicRegionName.Tooth41:
                    return "41";
                case AnatomicRegionName.Tooth42:
                    return "42";
                case AnatomicRegionName.Tooth43:
                    return "43";
                case AnatomicRegionName.Tooth44:
                    return "44";
                case AnatomicRegionName.Tooth45:
                    return "45";
                case AnatomicRegionName.Tooth46:
                    return "46";
                case AnatomicRegionName.Tooth47:
                    return "47";
                case AnatomicRegionName.Tooth48:
                    return "48";
                case AnatomicRegionName.Tooth51:
                    return "51";
                case AnatomicRegionName.Tooth52:
                    return "52";
                case AnatomicRegionName.Tooth53:
                    return "53";
                case AnatomicRegionName.Tooth54:
                    return "54";
                case AnatomicRegionName.Tooth55:
                    return "55";
                case AnatomicRegionName.Tooth61:
                    return "61";
                case AnatomicRegionName.Tooth62:
                    return "62";
                case AnatomicRegionName.Tooth63:
                    return "63";
                case AnatomicRegionName.Tooth64:
                    return "64";
                case AnatomicRegionName.Tooth65:
                    return "65";
                case AnatomicRegionName.Tooth71:
                    return "71";
                case AnatomicRegionName.Tooth72:
                    return "72";
                case AnatomicRegionName.Tooth73:
                    return "73";
                case AnatomicRegionName.Tooth74:
                    return "74";
                case AnatomicRegionName.Tooth75:
                    return "75";
                case AnatomicRegionName.Tooth81:
                    return "81";
                case AnatomicRegionName.Tooth82:
                    return "82";
                case AnatomicRegionName.Tooth83:
                    return "83";
                case AnatomicRegionName.Tooth84:
                    return "84";
                case AnatomicRegionName.Tooth85:
                    return "85";
                // Every AnatomicRegionName that is not one of the 52 tooth members lands here,
                // including integers cast to the enum that have no named member.
                default:
                    return string.Empty;
            }
        }
    }
}
