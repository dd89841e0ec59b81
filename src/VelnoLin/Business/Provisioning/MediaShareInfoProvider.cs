/*
 * Reads a media share's UNC and local path objects to tell whether its host is local, whether it
 * sits at a drive root and what its root path is.
 */
using System.Linq;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;

namespace VelnoLin.Business.Provisioning
{
    public class MediaShareInfoProvider : IMediaShareInfoProvider
    {
        public bool IsOnLocalHost(MediaShare mediaShare)
        {
            return mediaShare.UncPath.IsOnLocalHost;
        }

        public bool ShareIsOnDriveRoot(MediaShare mediaShare)
        {
            // True when the local path has no folder segments beyond its root.
            return mediaShare.LocalPath.Folders.Any() == false;
        }

        public string GetDriveLetter(MediaShare publicMediaShare)
        {
            return publicMediaShare.LocalPath.RootPath;
        }
    }
}
