using System.IO;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Tools
{
    /// <summary>
    /// The media share (PDATA) where media files and patient folders live, as the RepositoryRoot element of
    /// MediaShare.config names it (attribute uncPath); a share on this computer is used through its local path.
    /// </summary>
    public class MediaShare : IMediaShare
    {
        public MediaShare() : this(RepositoryRootSection.Read())
        {
        }

        internal MediaShare(RepositoryRootSection section)
        {
            // Falls back to the configured path when no local path is resolved; made full, as a relative one names a folder
            // in the current one.
            UncPath = Path.GetFullPath(LocalPathInfoProvider.TryGetLocalPath(section.UncPath) ?? section.UncPath);
        }

        public string UncPath { get; private set; }
    }
}
