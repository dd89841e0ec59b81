/*
 * Loads an XG volume. It resolves the volume's main folder, reads the FBP params XML from that
 * folder, and builds the header from that XML. Acquisition info comes from the record's stored
 * chunk and the same XML. The volume data is then streamed, decompressed when the station
 * compresses, and migrated into the model. The calls run in this order because the folder feeds
 * the XML, and the XML feeds both header and acquisition info.
 */
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using Evvovik.MediaStorage.MediaService;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    /// Loads a EVVOVIK volume.
    /// </summary>
    public class EvvovikVolumeLoader : IVolumeLoader
    {
        #region members
        private readonly IMediaLoaderService _mediaLoaderService;
        private readonly IChunkService _chunkService;
        /// <summary>
        /// Read once from station configuration; it decides both the request to the service and the
        /// GZip wrapping.
        /// </summary>
        private readonly bool _compress;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public EvvovikVolumeLoader(IMediaLoaderService mediaLoaderService, IChunkService chunkService,
            IFenterixCategorizedConfiguration configuration)
        {
            _mediaLoaderService = mediaLoaderService;
            _chunkService = chunkService;
            var stationConfig = configuration.LoadStationSpecificConfigurationFor<MediaConfiguration>();
            _compress = stationConfig.CompressionMode == CompressionMode.Compress;
        }

        public string SupportedFileType => "XG.Volume";

        /// <summary>
        /// Loads the volume of the model's own stored record.
        /// </summary>
        public void Load(IVolumeModel volumeModel)
        {
            // The model must also implement IMediaBaseModelInternal; otherwise the cast throws
            // InvalidCastException.
            Load(((IMediaBaseModelInternal)volumeModel).MediaBase, volumeModel);
        }

        public Task LoadAsync(MediaBaseDto mediaBaseDto, IVolumeModel volumeModel, CancellationToken cancellationToken = default)
        {
            // The token only prevents the task from starting; a running Load does not check it.
            return Task.Run(() => Load(mediaBaseDto, volumeModel), cancellationToken);
        }

        public void Load(MediaBaseDto mediaBaseDto, IVolumeModel volumeModel)
        {
            var fbpParamsXml = string.Empty;
            var virtualVolumeFolder = _mediaLoaderService.TryGetVolumeMainPath(mediaBaseDto.FilePath, mediaBaseDto.FileType);
            // The initial empty value is always replaced here by the XML read from the resolved
            // folder.
            fbpParamsXml = _mediaLoaderService.GetXGFbpParamsXml(virtualVolumeFolder);

            var headerInfo = XGVolumeMetadata.BuildVolumeHeader(fbpParamsXml);
            // The chunk at the record's own FilePath serves as the representative TIFF for
            // acquisition info.
            var acquisitionInfo = ClientSideXGVolumeProcessing.LoadAcquisitionInfo(_chunkService.LoadChunk(mediaBaseDto.FilePath), fbpParamsXml);
            var serverStream = _mediaLoaderService.LoadXGVolume(virtualVolumeFolder, _compress);
            var decompressedServerStream = _compress ? new GZipStream(serverStream, CompressionMode.Decompress) : serverStream;
            // Uses Migrate with header and acquisition info, not Load, so the header built from
            // the XML goes in with the data.
            volumeModel.Migrate(headerInfo, acquisitionInfo, decompressedServerStream);
        }
    }
}
