using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;
using VelnoLin.Resources;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public abstract partial class MediaBaseModel : NotifyPropertyChangedBase, IMediaBaseModelRoot, IMediaBaseModelInternal
    {
        /// <summary>
        /// Returns null both when no preview path is set and when storage has no entry at that
        /// path, so callers must handle a missing preview.
        /// </summary>
        [SuppressMessage("ReSharper", "LocalizableElement")]
        public async Task<BitmapSource> LoadPreview(CancellationToken cancellationToken)
        {
            if (String.IsNullOrEmpty(MediaBase.PreviewFilePath))
            {
                return null;
            }
            // Checking existence first turns an absent preview into null rather than a failed
            // load.
            if (await ChunkService.ExistsAsync(MediaBase.PreviewFilePath, cancellationToken))
            {
                var stream = await ChunkService.LoadAsync(MediaBase.PreviewFilePath, cancellationToken).ConfigureAwait(false);
                // The chunk stream is copied into memory before decoding, so the picture does not
                // depend on the storage stream staying open.
                var memoryStream = await stream.ToMemoryStreamAsync().ConfigureAwait(false);
                return (BitmapSource)memoryStream.ToBitmapImage();
            }
            return null;
        }
    }
}
