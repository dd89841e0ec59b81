/*
 * Attaches a new media object of any type to a target volume by GUID, and updates an extension's
 * name or preview image, where both optional arguments default to null.
 */
using System;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Planning.V3.Runtime.Media {
  public interface IMediaAttacher {
    MediaAttachResult AttachMediaTo<T>(Guid targetVolume, T newMedia);
    void UpdateMedia(Guid extensionGuid, string mediaName = null, BitmapSource previewImage = null);
  }
}
