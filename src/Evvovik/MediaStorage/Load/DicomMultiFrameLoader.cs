/*
 * Loads a DICOM multiframe volume. The stored stream is fetched from the media loader service and
 * wrapped in GZip decompression when the station is configured to compress. It is then handed to
 * the volume model together with acquisition info. The compression setting is read once, in the
 * constructor.
 */
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Data.Dto;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    /// Loads a DICOM multiframe volume.
    /// </summary>
    public class DicomMultiFrameLoader : IVolumeLoader
    {
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;
        private readonly IMediaLoaderService _mediaLoaderService;
        /// <summary>
        /// Fixed for the loader's lifetime; a change to the station configuration takes effect only
        /// for a newly built loader.
        /// </summary>
        private readonly bool _compress;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="acquisitionInfoGateway"></param>
        /// <param name="mediaLoaderService"></param>
        /// <param name="configuration"></param>
        public DicomMultiFrameLoader(AcquisitionInfoGateway acquisitionInfoGateway, IMediaLoaderService mediaLoaderService, IFenterixCategorizedConfiguration configuration)
        {
            _acquisitionInfoGateway = acquisitionInfoGateway;
            _mediaLoaderService = mediaLoaderService;
            var stationConfig = configuration.LoadStationSpecificConfigurationFor<MediaConfiguration>();
            // True only for CompressionMode.Compress; this one flag both goes to the service and
            // decides whether the stream is decompressed.
            _compress = stationConfig.CompressionMode == CompressionMode.Compress;
        }

        /// <summary>
        /// Returns the type specifier this loader handles.
        /// </summary>
        public string SupportedFileType => "DICOM.MultiFrame";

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
            // The token only stops the task from starting; once Load runs it is not observed.
            return Task.Run(() => Load(mediaBaseDto, volumeModel), cancellationToken);
        }

        /// <summary>
        /// Loads a volume.
        /// </summary>
        public void Load(MediaBaseDto mediaBaseDto, IVolumeModel outputModel)
        {
            // The same _compress flag is passed to the service and used on the next lines, so the
            // request and the decompression stay in step.
            var volumeLoaderResult = _mediaLoaderService.LoadVolume(mediaBaseDto.FilePath, _compress);
            var serverStream = volumeLoaderResult;
            var decompressedServerStream = _compress ? new GZipStream(serverStream, CompressionMode.Decompress) : serverStream;
            // When the gateway finds no acquisition info, an empty AcquisitionInfoSource is used
            // so the load still proceeds.
            var acquisitionInfo = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(outputModel) ?? new AcquisitionInfoSource();
            outputModel.Load(acquisitionInfo, decompressedServerStream);
        }
    }
}
