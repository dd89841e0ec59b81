/*
 * Replaces each platform directory separator with the alternate separator, leaving null, empty or
 * whitespace-only paths untouched.
 */
using System.IO;

namespace WELVEZA.Business
{
    public static class PathHelper
    {
        public static string ReplacePathSeparators(string incomingPath)
        {
            string fixedPath = incomingPath;
            if(!string.IsNullOrWhiteSpace(incomingPath))
                fixedPath = incomingPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            return fixedPath;
        }
    }
}
