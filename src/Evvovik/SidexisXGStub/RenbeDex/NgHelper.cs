/*
 * Provides string helpers: reversible escaping of line breaks, XML special characters and spaces
 * into tokens, and appending a trailing backslash to paths. NGImportProps holds two import-mode
 * values and cannot be instantiated.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public static class NgHelper
    {
        /// <summary>
        /// Order matters. "\r\n" comes before "\n" so CRLF becomes one token, and "&amp;" comes
        /// before the entities so their ampersands are not escaped again. For example, "a b&amp;c"
        /// masks to "a&amp;#032;b&amp;amp;c".
        /// </summary>
        private static readonly Dictionary<string, string> _tokens = new Dictionary<string, string>
        {
           {"\r\n", "||r|n||"},
           {"\n", "||n||"},
           {"&", "&amp;"},
           {"'", "&#x27;"},
           {"<", "&lt;"},
           {">", "&gt;"},
           {"\"", "&quot;"},
           {" ", "&#032;"}
        };

        public static string MaskXml(string input)
        {
            return _tokens.Aggregate(input, (current, token) => current.Replace(token.Key, token.Value));
        }

        public static string UnmaskXml(string input)
        {
            // Reverses the mapping, walking the entries in the opposite order.
            return _tokens.Reverse().Aggregate(input, (current, token) => current.Replace(token.Value, token.Key));
        }
        public static string EnsurePostfixBackSlash(this string path)
        {
            return !path.EndsWith("\\") ? path + "\\" : path;
        }
    }

    public class NGImportProps
    {
        private NGImportProps()
        {
            throw new VelnoLin.Tools.Exceptions.FenterixNotAllowedException("This static helper class cannot be instantiated!");
        }

        public static short NGImportReplace = 0;
        public static short NGImportNoReplace = 1;
    }
}
