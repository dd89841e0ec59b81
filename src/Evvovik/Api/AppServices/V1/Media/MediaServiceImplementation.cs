/*
 * Serves patient media over HTTP: a list of a patient's selectable media with preview links, and
 * the image data of one media item in a chosen format. Both paths build summary containers from
 * the summary gateway through the container builder. Get then picks one container by its hash and
 * either streams a stored preview chunk or exports the raster image through the exporter located
 * for a file extension. Each preview URL in the list points back to Get with that container's id
 * and hash.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Communication;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V1.Media
{
    [RoutePrefix("media")]
    public class MediaServiceImplementation : ApiController
    {
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IFindingDataService _findingDataService;
        private readonly IPatientDataService _patientDataService;
        private readonly IChunkService _chunkService;
        private readonly IExporterLocator _exporterLocator;
        private readonly IMediaManager _mediaManager;
        private readonly IWebApiAddressResolver _addressResolver;

        public MediaServiceImplementation(IFindingDataService findingDataService, 
                                          IPatientDataService patientDataService,
                                          IChunkService chunkService,
                                          IExporterLocator exporterLocator,
                                          IMediaManager mediaManager,
                                          IWebApiAddressResolver addressResolver,
                                          IMediaSummaryGateway mediaSummaryGateway, 
                                          IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
                                          IMediaBaseDataService mediaBaseDataService)
        {
            _findingDataService = findingDataService;
            _patientDataService = patientDataService;
            _chunkService = chunkService;
            _exporterLocator = exporterLocator;
            _mediaManager = mediaManager;
            _addressResolver = addressResolver;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _mediaBaseDataService = mediaBaseDataService;
        }

        [HttpGet, Route, ActionName("Media")]
        public HttpResponseMessage Get(string id, string containerHash, string format = null)
        {
            // Query syntax chains the parsed id and hash into one anonymous record, which the next
            // query extends with the format.
            var inputs = from mediaId in Transform.ToGuid(id, "id")
                         from mediaSummaryContainerHash in Transform.ToLong(containerHash, "containerHash")
                         select new { mediaId, mediaSummaryContainerHash };

            var params2 = from c in inputs
                          from mediaFormat in Transform.ToEnum(format, "format", MediaFormat.preview)
                          select new { c.mediaId, mediaFormat, c.mediaSummaryContainerHash };
            var values = params2.Value;
            
            var mediaSummaryContainer = GetMediaContainer(values.mediaId, values.mediaSummaryContainerHash);

            // An outsourced container gets a moved response carrying the raw id, before any format
            // is handled.
            if (mediaSummaryContainer.Info.IsOutsourced)
            {
                throw this.MovedException(id);
            }

            switch (values.mediaFormat)
            {
                case MediaFormat.preview:
                    // With no stored preview path, the bundled Resources\DefaultPreviewImage.jpg
                    // next to this assembly is served; otherwise the preview is loaded as a chunk.
                    // Both cases are sent as image/jpeg.
                    return CreateResponse(
                            string.IsNullOrEmpty(mediaSummaryContainer.Info.PreviewImagePath) 
                                ? File.OpenRead(Path.GetDirectoryName(this.GetType().Assembly.Location) + "\\Resources\\DefaultPreviewImage.jpg")
                                : _chunkService.LoadChunk(mediaSummaryContainer.Info.PreviewImagePath),
                        "image/jpeg");
                case MediaFormat.png:
                    // These extension strings are also the exporter keys in DoExportImage, so tiff
                    // is looked up as ".tif".
                    return CreateResponse(ExportToBitmap(mediaSummaryContainer, ".png"), "image/png");
                case MediaFormat.jpg:
                    return CreateResponse(ExportToBitmap(mediaSummaryContainer, ".jpg"),  "image/jpeg");
                case MediaFormat.tiff:
                    return CreateResponse(ExportToBitmap(mediaSummaryContainer, ".tif"),  "image/tiff");
            }

            // Each of the four declared formats returns above, so only a value outside them
            // reaches this line.
            throw this.BadRequestException("format");
        }

        [HttpGet, Route("list"), ActionName("MediaList")]
        public MediaInfo[] MediaList(string patient)
        {
            var guid = Transform.ToGuid(patient, "patient");

            var patientDto = _patientDataService.GetByGuid(guid.Value);
            if (patientDto == null)
                throw this.NotFoundException("Patient: " + guid.Value);

            // Keeps only containers the user may select and converts each to a MediaInfo carrying
            // its preview URL. An empty container set yields an empty array.
            return _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySetByPatientGuid(patientDto.Guid), false)
                                       .Where(it => it.IsSelectableByUser())
                                       .Select(it => it.ToAppServiceDto(GetPreviewImageUrl(it), _findingDataService))
                                       .ToArray();
        }

        /// <summary>
        /// Checks that the media record exists first, so an unknown id gives a not found naming the
        /// media. It then returns the first of that media's containers whose Info.Hash equals the
        /// requested hash.
        /// </summary>
        private IMediaSummaryContainer GetMediaContainer(Guid key, long mediaSummaryContainerHash)
        {
            var mediaBaseDto = _mediaBaseDataService.GetByGuid(key);
            if (mediaBaseDto == null)
                throw this.NotFoundException("Media: " + key);

            var mediaSummaryContainer =
                _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(key), false)
                                    .FirstOrDefault(it => it.Info.Hash == mediaSummaryContainerHash);
            if (mediaSummaryContainer != null)
            {
                return mediaSummaryContainer;
            }

            // The anonymous object's ToString gives a message such as "{ key = <guid>,
            // mediaSummaryContainerHash = 42 }".
            throw this.NotFoundException(new {key, mediaSummaryContainerHash}.ToString());
        }

        private static HttpResponseMessage CreateResponse(System.IO.Stream imageStream, string mimeType)
        {
            var responseMessage = new HttpResponseMessage();

            responseMessage.Content = new StreamContent(imageStream);
            responseMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            responseMessage.StatusCode = HttpStatusCode.OK;
            return responseMessage;
        }

        private string GetPreviewImageUrl(IMediaSummaryContainer container)
        {
            // Builds a link back to Get. The "D" format writes the guid as hyphenated hex, and the
            // hash is written as a plain number, so both parse again there.
            return string.Format("{0}/media?id={1}&containerHash={2}&format=preview", _addressResolver.GetBaseAddress(Request), container.Info.Guid.ToString("D"), container.Info.Hash);
        }

        private Stream ExportToBitmap(IMediaSummaryContainer mediaSummaryContainer, string fileFormat)
        {
            return DoExportImage(mediaSummaryContainer, fileFormat);
        }

        private Stream DoExportImage(IMediaSummaryContainer mediaSummaryContainer, string fileFormatKey)
        {
            var mediaModel = ToMediaModel(mediaSummaryContainer);
            // The cast requires the exporter for this extension to be a raster exporter; any other
            // type throws InvalidCastException.
            var exporter = (IRasterImageFileExporter) _exporterLocator.GetExporter(fileFormatKey);
            var sourceRasterImage = mediaModel.GetDefaultSourceInstance().RasterImage; 
            var result = exporter.Export(sourceRasterImage.PixelData, sourceRasterImage.Header, fileFormatKey, mediaModel, true);
            // Rewinds so StreamContent reads the image from its start, not from where the
            // exporter's writing left the position.
            result.Position = 0;
            return result;
        }

        private Stream ExportToDicom(IMediaSummaryContainer mediaSummaryContainer)
        {
            var mediaBaseModel = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaSummaryContainer.Info.Guid);
            if (!string.IsNullOrWhiteSpace(mediaBaseModel.FileType))
            {
                throw this.NotSupportedException();
            }

            return _chunkService.LoadChunk(mediaBaseModel.FilePath);
        }

        private IRasterImageModel ToMediaModel(IMediaSummaryContainer mediaSummaryContainer)
        {
            // Any container that is not a raster image stops here, before a model is loaded.
            if (!(mediaSummaryContainer is IRasterImageContainer))
                throw this.NotSupportedException("Only raster images are supported.");

            var rasterImageModel = _mediaManager.GetMediaModel<IRasterImageModel>(mediaSummaryContainer.Info.Guid);

            // The model's tree is loaded and flattened, and the node with the fetched model's guid
            // is taken from it. Single throws if that guid appears zero times or more than once.
            return _mediaManager.LoadTree(rasterImageModel)
                                .GetSelfAndAllChildrenModels()
                                .OfType<IRasterImageModel>()
                                .Single(it => it.Guid == rasterImageModel.Guid);
        }
    }

    /// <summary>
    /// GetPreviewImageUrl writes format=preview, which is spelled the same as the member below.
    /// </summary>
    enum MediaFormat
    {
        preview,
        png,
        jpg,
        tiff
    }
}
