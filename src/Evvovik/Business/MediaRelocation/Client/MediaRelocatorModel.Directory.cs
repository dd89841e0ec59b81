using System.IO;

namespace Evvovik.Business.MediaRelocation.Client
{
    public partial class MediaRelocatorModel
    {
        /// <summary>
        /// A relocation directory is valid when it is a rooted path without invalid characters;
        /// whether it exists is checked by the callers.
        /// </summary>
        private static bool CheckRelocationgDirectory(string relocationDirectory)
        {
            return !string.IsNullOrWhiteSpace(relocationDirectory)
                   && relocationDirectory.IndexOfAny(Path.GetInvalidPathChars()) < 0
                   && Path.IsPathRooted(relocationDirectory);
        }
    }
}
