namespace WELVEZA.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Tools.Extensions;

    /// <summary>
    /// Define the CmdLineParser class. The task of this class is to process the
    /// command line.
    /// </summary>
    public class CmdLineParser
    {
        #region fields

        /// <summary>
        /// Define the logging service
        /// </summary>
        private ILogger _logger;
        #endregion

        #region constructor, destructor
        /// <summary>
        /// Initializes a new instance of the CmdLineParser class
        /// </summary>
        /// <param name="loggerService">The logger service of the caller</param>
        public CmdLineParser(ILoggerService loggerService)
        {
            this._logger = loggerService.GetLogger(this.GetType());
        }
        #endregion

        #region methods
        /// <summary>
        /// Do the processing of the command line
        /// </summary>
        /// <param name="cmdLineFromFile">The command line from file</param>
        /// <returns>Dictionary containing the arguments an the corresponding values</returns>
        public Dictionary<string, string> GetCmdLineArguments(string cmdLineFromFile)
        {
            this._logger.Debug("cmdLineFromFile = >" + cmdLineFromFile + "<");
            // Order matters: parameters must be unified to a leading slash before the executable
            // is cut off at the first slash and the rest is split on slashes.
            string unifiedCmdLine = UnifyCmdLine(cmdLineFromFile);
            this._logger.Debug("unifiedCmdLine = >" + unifiedCmdLine + "<");
            // Everything before the first slash is dropped, so a path to the executable that
            // contains no slash is removed as well.
            string cmdLineWithoutExecutable = RemoveExecutable(unifiedCmdLine);
            this._logger.Debug("cmdLineWithoutExecutable = >" + cmdLineWithoutExecutable + "<");
            // Quotes are stripped only after the executable is removed, so quoted paths survive as
            // plain values once split.
            string cmdLineWithoutQuotationMarks = RemoveAllQuotationMarks(cmdLineWithoutExecutable);
            this._logger.Debug("cmdLineWithoutQuotationMarks = >" + cmdLineWithoutQuotationMarks + "<");
            // Each fragment starts at a slash, so a value that itself contains a slash is split
            // into separate fragments.
            List<string> trimmedCmdLineArguments = SplitIntoTrimmedFragments(cmdLineWithoutQuotationMarks);
            trimmedCmdLineArguments.ForEach(trimmedFragment => this._logger.Debug("trimmedFragment = >" + trimmedFragment + "<"));
            // Only fragments with exactly one equals sign become entries; for example
            // "/datapath=C:\data" gives key "/datapath" and value "C:\data".
            Dictionary<string, string> cmdLineArguments = ConvertDictionary(trimmedCmdLineArguments);
            cmdLineArguments.ToList().ForEach(keyValuePair => this._logger.Debug("key = >" + keyValuePair.Key + "< value = >" + keyValuePair.Value + "<"));
            return cmdLineArguments;
        }

        /// <summary>
        /// Make sure that the known parameters always start with a "slash" and are written in lower case,
        /// regardless of whether they were passed with "-" or "/".
        /// This is necessary because splitting is done in the next subprocess.
        /// </summary>
        /// <param name="cmdLine">The cmd line to modify</param>
        /// <returns>The modified cmd line</returns>
        private static string UnifyCmdLine(object cmdLine)
        {
            // The last three replacements rewrite the slash forms to lower case, so "/DataPath"
            // becomes "/datapath" and keys can be matched case-sensitively.
            return ((string)cmdLine).Replace("-datapath", "/datapath", StringComparison.InvariantCultureIgnoreCase)
                .Replace("-proxycall", "/proxycall", StringComparison.InvariantCultureIgnoreCase)
                .Replace("-parentwnd", "/parentwnd", StringComparison.InvariantCultureIgnoreCase)
                .Replace("/datapath", "/datapath", StringComparison.InvariantCultureIgnoreCase)
                .Replace("/proxycall", "/proxycall", StringComparison.InvariantCultureIgnoreCase)
                .Replace("/parentwnd", "/parentwnd", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Remove "Welveza.exe" or similar from the cmd line.
        /// </summary>
        /// <param name="cmdLine">The cmd line to modify</param>
        /// <returns>The modified cmd line</returns>
        private static string RemoveExecutable(object cmdLine)
        {
            // If there is no slash, the whole line is treated as the executable and the result is
            // empty, which yields an empty dictionary.
            int firstIndexOfSlash = ((string)cmdLine).IndexOf("/", StringComparison.InvariantCultureIgnoreCase);
            if (firstIndexOfSlash >= 0)
            {
                return ((string)cmdLine).Substring(firstIndexOfSlash);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Remove all quotation mark signs in the cmd line.
        /// </summary>
        /// <param name="cmdLine">The cmd line to modify</param>
        /// <returns>The modified cmd line</returns>
        private static string RemoveAllQuotationMarks(object cmdLine)
        {
            return ((string)cmdLine).Replace("\"", "");
        }

        /// <summary>
        /// Split the cmd line string into fragments of type string.
        /// The string SplitIntoTrimmedFragments corresponds with the function Split,
        /// but it additionally uses the Trim function of each fragment before return the split values.
        /// </summary>
        /// <param name="cmdLine">The command line to split</param>
        /// <returns>List of trimmed strings</returns>
        private static List<string> SplitIntoTrimmedFragments(object cmdLine)
        {
            // Empty entries are dropped, so repeated slashes produce no empty keys. Trimming
            // removes spaces and backslashes from both ends, for example the trailing space
            // between arguments.
            return ((string)cmdLine).Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(fragment => ("/" + fragment).Trim(' ', '\\')).ToList();
        }

        /// <summary>
        /// Convert the List SplitIntoTrimmedFragments to a Dictionary
        /// </summary>
        /// <param name="cmdLineArguments">The list of cmd line arguments to convert</param>
        /// <returns>Return the results in a Dictionary</returns>
        private static Dictionary<string, string> ConvertDictionary(List<string> cmdLineArguments)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var item in cmdLineArguments)
            {
                // A value that contains a further equals sign gives three or more parts, and the
                // whole argument is skipped.
                var name = item.Split(new string[] { "=" }, StringSplitOptions.None);
                if (name.Length == 2)
                {
                    // On duplicate keys the first occurrence wins, and later ones are ignored
                    // silently.
                    if (!dic.ContainsKey(name[0]))
                    {
                        dic.Add(name[0], name[1]);
                    }
                }
            }

            return dic;
        }
        #endregion
    }
}
