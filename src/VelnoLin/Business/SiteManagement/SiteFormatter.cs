using System;
using System.Collections.Generic;
using System.Text;
using VelnoLin.Business.SiteManagement.Contracts;

namespace VelnoLin.Business.SiteManagement
{
    /// <summary>
    /// Format translator for formatting site data
    /// </summary>
    /// <remarks>
    /// Format can be set using following format directive:
    /// [NAME], [ADDNAME], [STREET], [ZIP], [CITY], [COUNTRY], [TELEPHONE], [FAX], [EMAIL], [WEB], [CRLF]
    /// </remarks>
    public class SiteFormatter
    {
        private readonly ISiteModel _siteModel;

        /// <summary>
        /// Creates an instance of Formatter
        /// </summary>
        /// <param name="siteModel">site parameters to be formatted</param>
        public SiteFormatter(ISiteModel siteModel)
        {
            _siteModel = siteModel;
        }

        /// <summary>
        /// Returns a string for each line depending on the format directives of the dataset
        /// </summary>
        /// <returns>IEnumerable string</returns>
        public IEnumerable<string> ParseFormat()
        {
            var formatString = _siteModel.Format;
            // if there is no special format string OR the input format string is wrong
            if (string.IsNullOrEmpty(formatString) || IsValidFormat() == false)
            {
                return GetStandardFormat();
            }

            IList<string> list = new List<string> { };

            var stringBuilder = new StringBuilder();

            var strings = formatString.Split(new[] { "[", "]" }, StringSplitOptions.None);
            bool bracketMatches;
            int i = 0;
            foreach (var oneString in strings)
            {
                // Tells whether this segment sat between '[' and ']' in the original string. The
                // length check keeps the closing-bracket lookup in range. For "[NAME][CRLF]" the
                // split gives "", "NAME", "", "CRLF", "". "NAME" at index 0 matches because index
                // 5 holds ']'.
                if (formatString.Length > i + oneString.Length + 1
                    && formatString[i] == '[' && formatString[i + oneString.Length + 1] == ']')
                    bracketMatches = true;
                else
                    bracketMatches = false;

                // Moves i past the segment, plus both brackets when it was a directive, so that i
                // always points at the start of the next segment.
                if (bracketMatches)
                    i = i + oneString.Length + 2;
                else
                    i += oneString.Length;

                // Directives match without regard to case, so "[name]" works like "[NAME]".
                switch (oneString.ToUpper())
                {
                    case "NAME":
                        stringBuilder.Append(_siteModel.Name);
                        break;
                    case "ADDNAME":
                        stringBuilder.Append(_siteModel.AdditionalInfo);
                        break;
                    case "STREET":
                        stringBuilder.Append(_siteModel.Street);
                        break;
                    case "ZIP":
                        stringBuilder.Append(_siteModel.Zip);
                        break;
                    case "CITY":
                        stringBuilder.Append(_siteModel.City);
                        break;
                    case "COUNTRY":
                        stringBuilder.Append(_siteModel.Country);
                        break;
                    case "TELEPHONE":
                        stringBuilder.Append(_siteModel.Phone);
                        break;
                    case "FAX":
                        stringBuilder.Append(_siteModel.Fax);
                        break;
                    case "EMAIL":
                        stringBuilder.Append(_siteModel.EMail);
                        break;
                    case "WEB":
                        stringBuilder.Append(_siteModel.WebAddress);
                        break;
                    // Ends the current display line and starts a new one. Whatever follows goes on
                    // the next line.
                    case "CRLF":
                        list.Add(stringBuilder.ToString());
                        stringBuilder = new StringBuilder();
                        break;
                    default:
                        // Unknown bracketed words are dropped, while literal text between
                        // directives is kept as typed. Empty segments from adjacent brackets add
                        // nothing.
                        if (bracketMatches == false)
                            stringBuilder.Append(oneString);
                        break;
                }
            }

            // The last line is always added, so a format ending in [CRLF] yields a trailing empty
            // line.
            list.Add(stringBuilder.ToString());

            return list;
        }

        /// <summary>
        /// Checks if given format string is valid according to requirements
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsValidFormat()
        {
            var formatString = _siteModel.Format;

            // No format counts as valid; ParseFormat then uses the standard layout anyway.
            if (string.IsNullOrEmpty(formatString))
                return true;

            var chars = formatString.ToCharArray();

            int openedBracket = 0, closedBracket = 0;

            for (int i = 0; i < chars.Length; ++i)
            {
                if (chars[i] == '[')
                    ++openedBracket;

                if (chars[i] == ']')
                {
                    ++closedBracket;
                    continue;
                }
            }

            // Only the counts of '[' and ']' are compared, not their order or nesting.
            return openedBracket == closedBracket;
        }

        /// <summary>
        /// Returns required string with information about address
        /// </summary>
        /// <remarks>
        /// Site name
        /// Street
        /// ZIP + City
        /// [Email address]
        /// </remarks>
        /// <returns>IEnumerable string</returns>
        private IEnumerable<string> GetStandardFormat()
        {
            // A null Zip or City concatenates as empty, so that line can be just " ".
            return new List<string>()
            {
                _siteModel.Name,
                _siteModel.Street,
                _siteModel.Zip + " " + _siteModel.City,
                _siteModel.EMail,
            };
        }
    }
}
