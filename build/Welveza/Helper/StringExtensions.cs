/*
 * Extension methods that take object receivers and cast them to string: a replace with a
 * caller-chosen comparison that finds matches with IndexOf and rebuilds the text in a
 * StringBuilder, and a helper that ensures a trailing backslash.
 */
namespace WELVEZA.Helper
{
    using System;
    using System.Text;

    internal static class StringExtensions
    {
        public static string Replace(this object inputString, object oldValue, object newValue, StringComparison stringComparison)
        {
            if (inputString == null)
            {
                throw new ArgumentNullException(nameof(inputString));
            }

            // Empty input is returned before oldValue is checked, so a null oldValue is not
            // reported in that case.
            if (((string)inputString).Length == 0)
            {
                return (string)inputString;
            }

            if (oldValue == null)
            {
                throw new ArgumentNullException(nameof(oldValue));
            }

            if (((string)oldValue).Length == 0)
            {
                throw new ArgumentException("String cannot be of zero length.");
            }

            StringBuilder outputStringBuilder = new StringBuilder(((string)inputString).Length);

            int startIndexInInputString;
            int lengthOfSubstringFromInputString;
            int startIndexInInputStringWithOffset = 0;
            // Each pass finds the next match at or after the offset, copies the text in between
            // and then newValue; e.g. "-DataPath=x" with "-datapath" to "/datapath", ignoring
            // case, gives "/datapath=x".
            while ((startIndexInInputString = ((string)inputString).IndexOf((string)oldValue, startIndexInInputStringWithOffset, stringComparison)) != -1)
            {
                lengthOfSubstringFromInputString = startIndexInInputString - startIndexInInputStringWithOffset;

                // Append the substring
                outputStringBuilder.Append((string)inputString, startIndexInInputStringWithOffset, lengthOfSubstringFromInputString);

                // A null newValue appends nothing, so matches are simply deleted.
                outputStringBuilder.Append((string)newValue);

                // Resuming after the match keeps matches from overlapping and never rescans
                // inserted text.
                startIndexInInputStringWithOffset = startIndexInInputString + ((string)oldValue).Length;

                if (startIndexInInputStringWithOffset == ((string)inputString).Length)
                {
                    return outputStringBuilder.ToString();
                }
            }

            // Copies the text after the last match, or the whole input when nothing matched.
            outputStringBuilder.Append((string)inputString, startIndexInInputStringWithOffset, ((string)inputString).Length - startIndexInInputStringWithOffset);
            return outputStringBuilder.ToString();
        }

        public static string EnsurePostfixBackSlash(this object path)
        {
            // An empty path becomes a lone backslash.
            if (((string)path).EndsWith("\\"))
            {
                return (string)path;
            }

            return (string)path + "\\";
        }
    }
}
