/*
 * Builds the quick guide PDF path in a QuickGuide folder next to the entry assembly; if
 * GetDirectoryName returns null, only the relative path is returned.
 */
using System.IO;
using System.Reflection;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.Help
{
    public static class QuickGuide
    {
        public static string QuickGuideFilename
        {
            get
            {
                string entryPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                return entryPath == null ? @"QuickGuide\Quickguide.pdf" : Path.Combine(entryPath, @"QuickGuide\Quickguide.pdf");
            }
        }
    }
}
