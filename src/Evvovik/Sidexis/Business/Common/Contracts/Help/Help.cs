/*
 * Builds the help PDF path inside a Help folder beside the entry assembly, or returns the bare
 * relative path when no directory can be derived.
 */
using System.IO;
using System.Reflection;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.Help
{
    public static class Help
    {
        public static string HelpFilename
        {
            get
            {
                string entryPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                return entryPath == null ? @"Help\Sidexis 4.pdf" : Path.Combine(entryPath, @"Help\Sidexis 4.pdf");
            }
        }
    }
}
