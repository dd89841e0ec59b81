/*
 * Queries about a media share: whether it is local, whether it sits on a drive root, and its drive
 * letter.
 */
using VelnoLin.Business.Provisioning.Model;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IMediaShareInfoProvider
  {
    bool IsOnLocalHost(MediaShare mediaShare);
    bool ShareIsOnDriveRoot(MediaShare mediaShare);
    string GetDriveLetter(MediaShare publicMediaShare);
  }
}
