using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Tools
{
    public class SecureMediaShare : ISecureMediaShare
    {
        public SecureMediaShare() : this(RepositoryRootSection.Read())
        {
        }

        internal SecureMediaShare(RepositoryRootSection section)
        {
            // Falls back to the configured path when no local path is resolved.
            UncPath = LocalPathInfoProvider.TryGetLocalPath(section.SecUncPath) ?? section.SecUncPath;
        }

        public string UncPath { get; private set; }
    }
}
