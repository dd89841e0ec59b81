/*
 * Attaches caller-supplied media objects to volumes and edits the name or preview of existing
 * extension media. AttachMediaTo wraps the object in a new WrappingMediaBaseModel and attaches it
 * under the volume. It then locks the new model through MediaLockHelper, reads the media back
 * through the query service and broadcasts an import-finished notification. The unlock action goes
 * back to the caller inside the result. UpdateMedia applies one or both changes and then calls
 * Update once.
 */
using System;
using System.Windows.Media.Imaging;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using IMediaFactory = VelnoLin.Business.MediaManagement.Contracts.IMediaFactory;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class MediaAttacher : IMediaAttacher
    {
        private readonly IMediaManager _mediaManager;
        private readonly IMediaFactory _mediaFactory;
        private readonly IQueryService _queryService;
        private readonly MediaLockHelper _mediaLockHelper;
        private readonly MediaRegistrar _mediaRegistrar;
        private readonly INotificationClient _notificationClient;

        public MediaAttacher(IMediaManager mediaManager, IMediaFactory mediaFactory, MediaRegistrar mediaRegistrar, MediaLockHelper mediaLockHelper, INotificationClient notificationClient, IQueryService queryService)
        {
            _mediaManager = mediaManager;
            _mediaFactory = mediaFactory;
            _mediaRegistrar = mediaRegistrar;
            _notificationClient = notificationClient;
            _queryService = queryService;
            _mediaLockHelper = mediaLockHelper;
        }

        public MediaAttachResult AttachMediaTo<T>(Guid targetVolume, T newMedia)
        {
            // The configuration is looked up by the static type T. Item1 supplies the logical name
            // and Item2 supplies the storage file extension.
            var extensionConfiguration = _mediaRegistrar.GetConfigurationFor(typeof (T));

            var volumeMediaBaseModel = _mediaManager.GetMediaModel<IVolumeModel>(targetVolume);
            if (volumeMediaBaseModel == null)
            {
                throw new Exception($"Cound not attach media: No volume with GUID {targetVolume} was found.");
            }

            // Every attach gets a freshly generated GUID, so attaching the same object twice
            // creates two separate media.
            var mediaGuid = Guid.NewGuid();
            var pendingExtensionMbm = _mediaFactory.CreateMediaModel<WrappingMediaBaseModel>(extensionConfiguration.Item1.LogicalName);
            pendingExtensionMbm.Import(mediaGuid, extensionConfiguration.Item1.LogicalName, extensionConfiguration.Item2.StorageFileExtension, newMedia);
            // Attaching happens before locking and querying, so the volume already contains the
            // new model when the lock and the query run.
            _mediaManager.Attach(pendingExtensionMbm, volumeMediaBaseModel);

            // The lock stays held after this method returns. It is released only when the caller
            // invokes the unlock action carried by the result.
            var unlockAction = _mediaLockHelper.Lock(pendingExtensionMbm);

            var extensionMedia = _queryService.GetExtensionMedia<T>(pendingExtensionMbm.Guid);

            // The notification lists just the new GUID and carries this client's GUID and the
            // machine name.
            _notificationClient.Inform(new ImportFinishedNotification(pendingExtensionMbm.Guid.AsEnumerable(), _notificationClient.ClientGuid, Environment.MachineName, true));

            return new MediaAttachResult(extensionMedia, unlockAction);
        }

        public void UpdateMedia(Guid extensionGuid, string mediaName = null, BitmapSource previewImage = null)
        {
            // At least one of the two arguments has to be non-null. If both are null the method
            // throws before fetching the model.
            if (mediaName == null && previewImage == null)
            {
                throw new ArgumentException("Both MediaName and PreviewImage must not be null.");
            }

            // The preview is set before the name, and Update runs once at the end after both
            // changes.
            var mediaToUpdate = _mediaManager.GetMediaModel<IExtensionMediaModel>(extensionGuid);
            
            if (previewImage != null)
            {
                UpdatePreviewImage(mediaToUpdate, previewImage);
            }

            if (mediaName != null)
            {
                mediaToUpdate.Name = mediaName;
            }

            mediaToUpdate.Update();
        }

        private void UpdatePreviewImage(IMediaBaseModel mediaBaseModel, BitmapSource image)
        {
            // The image must be exactly 150 by 150 pixels. For example, a 150x149 image throws and
            // leaves the model untouched.
            if (image.PixelWidth != 150 || image.PixelHeight != 150)
            {
                throw new Exception("Cannot update preview image because the size constraint (150x150) doesn't match.");
            }

            // The model receives a clone, so it does not share the caller's BitmapSource instance.
            mediaBaseModel.PreviewImage = image.Clone();
        }
    }
}
