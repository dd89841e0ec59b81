/*
 * String helpers for fixed-width output. They truncate to a length, pad the tail with a fill
 * character, and strip characters below the space character.
 */
using System;
using System.Linq;

namespace Evvovik.Galdedor.SlidaCore.Extensions
{
    public static class StringExtensions
    {
        private const Char WHITE_SPACE_C = ' ';

        /// <summary>
        /// Truncates to at most length characters. For example, "abcdef" with length 3 gives "abc".
        /// Null and empty input are returned unchanged, and a negative length throws.
        /// </summary>
        public static String Limit(this String content, int length)
        {
            if(length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            if (!String.IsNullOrEmpty(content))
            {
                return content.Substring(0, Math.Min(length, content.Length));
            }
            return content;
        }

        public static String LimitAndFillRight(this String content, int length, int rightFillLength, Char fillChar)
        {
            // Null or empty content returns null before the length arguments are checked.
            if(String.IsNullOrEmpty(content))
            {
                return null;
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            if (rightFillLength < 0 || rightFillLength > length)
            {
                throw new ArgumentOutOfRangeException("rightFillLength");
            }

            // Content is cut to length minus rightFillLength, and then exactly rightFillLength
            // fill characters are appended. With length 10, rightFillLength 3 and ' ',
            // "abcdefghij" becomes "abcdefg   ". Short content is not padded to the full width, so
            // "ab" becomes "ab   ".
            var contentLength = length - rightFillLength;
            return String.Format("{0}{1}", content.Substring(0, Math.Min(contentLength, content.Length)), new String(fillChar, rightFillLength));
        }

        /// <summary>
        /// Keeps only characters whose code is at least that of a space, so tabs, carriage returns
        /// and line feeds are removed. Null stays null.
        /// </summary>
        public static String FilterInvalidChars(this String sourceString)
        {
            if (sourceString == null)
            {
                return null;
            }
            // keep only white spaces and above
            return String.Concat(sourceString.Where(c => c >= WHITE_SPACE_C));

        }
    }
}
