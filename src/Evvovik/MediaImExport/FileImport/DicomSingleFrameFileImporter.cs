/*
 * Imports single-frame DICOM files as raster images in two stages. The scan stage opens the stream
 * once, rejects non-DICOM and multi-frame files, and builds a MediaInfo with a preview, an MD5 of
 * the raw pixels, a byte count, patient info, a descriptor name and an identifier. That MediaInfo
 * also carries a deferred ImportFactory closure. When the import runs, ImportFactory reopens the
 * stream, creates the raster image model and attaches it under a target found in the parent tree
 * or under a new scan. It then collects orders, findings, tooth regions and rotation. An
 * ImportDataSource, passed in or built from series paths, supplies the model GUID, findings,
 * initial flag and regions in place of values read from the DICOM file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using Evvovik.MediaImExport.FileImport.DicomDir;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.GenericImExport;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;
using VelnoLin.Tools.Types;
using SeriesPathsHolder = Evvovik.MediaImExport.FileImport.Directory.SeriesPathsHolder;

namespace Evvovik.MediaImExport.FileImport
{
    public class DicomSingleFrameFileImporter : IMediaDirectoryFileImporter, IMediaFileImporter, IDicomSingleFrameFileImporter
    {
        /// <summary>
        /// Used only in ImportFactory, so that descriptor import info is registered before the
        /// model is created from that descriptor name.
        /// </summary>
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        /// <summary>
        /// Handed to DicomDirGenxReader when a data source is built from series paths.
        /// </summary>
        private readonly Func<IProgressSequence> _progressSequenceFactory;

        public DicomSingleFrameFileImporter(IMediaBaseDescriptorManager mediaBaseDescriptorManager, Func<IProgressSequence> progressSequenceFactory)
        {
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _progressSequenceFactory = progressSequenceFactory;
        }

        /// <summary>
        /// Runs without series paths or a data source, so any model GUID in the file is dropped and
        /// ImportFactory creates a new one. Returns null for files that are not single-frame DICOM.
        /// </summary>
        public IMediaInfoSource GatherMedia(IStreamProvider streamProvider)
        {
            var mediaInfo = DoGetMediaInfo(streamProvider, null, null);
            return mediaInfo == null ? null : new SingleMediaInfoSource(mediaInfo.Item1);
        }

        /// <summary>
        /// Only the extension is listed here; DoGetMediaInfo still checks the content and returns
        /// null for files that are not DICOM.
        /// </summary>
        public List<string> GetSupportedFileExtensions()
        {
            return new List<string> { ".dcm" };
        }

        /// <summary>
        /// Returns the data source alongside the info, including one built inside DoGetMediaInfo
        /// from the series paths.
        /// </summary>
        public Tuple<MediaInfo, ImportDataSource> GetMediaInfo(IStreamProvider streamProvider, SeriesPathsHolder seriesPathsHolder, ImportDataSource importDataSource)
        {
            return DoGetMediaInfo(streamProvider, seriesPathsHolder, importDataSource);
        }

        /// <summary>
        /// Returns null when the stream is not DICOM or has more than one frame; otherwise pairs
        /// the MediaInfo with the data source in use.
        /// </summary>
        private Tuple<MediaInfo, ImportDataSource> DoGetMediaInfo(IStreamProvider streamProvider, SeriesPathsHolder seriesPathsHolder, ImportDataSource importDataSource)
        {
            // The stream is disposed when this method ends; ImportFactory calls ProvideStream
            // again later, so the provider must be able to supply a fresh stream each time.
            using (Stream fileStream = streamProvider.ProvideStream())
            {
                using (DicomReader dicomReader = new DicomReader(fileStream))
                {
                    if (!dicomReader.IsDicomFile())
                    {
                        return null;
                    }

                    // A missing NumberOfFrames counts as a single frame.
                    if (dicomReader.DicomImaging.NumberOfFrames != null && dicomReader.DicomImaging.NumberOfFrames > 1)
                    {
                        return null;
                    }

                    XDocument compositeXml = dicomReader.CompositeXml();
                    XElement image = dicomReader.ImageXml();
                    Guid? modelGuid = CommonImportExportTools.TryGetMbmGuid(image);
                    DateTime? singleFrameCreationDate = dicomReader.AcquisitionDateTime();

                    var patientInfo = CommonImportExportTools.GetPatientInfoNoFilter(dicomReader);

                    var pd = dicomReader.GetRasterImageDataAndHeader(true);
                    byte[] inputData = pd.Item1;
                    var header = pd.Item2;
                    // The preview is built from windowed pixel data, while the hash below is taken
                    // over the raw pixel bytes.
                    Stream previewImageStream = CommonImportExportTools.CreatePreviewImage(dicomReader.WindowedPixelData(inputData), header);
                    string fileHash = HashingAlgorithm.ComputeHash(inputData, HashingAlgorithm.HashAlgorithmType.Md5);
                    // Counted as rows times stride, e.g. 1000 rows with a 2048-byte stride give
                    // 2,048,000 bytes.
                    Int64 imageByteCount = header.PixelHeight * header.Stride;

                    MediaDescriptorImportInfo? mediaDescriptorImportInfo = null;
                    string legacyDescriptorLogicalName = null;
                    string identfier = null;
                    // A data source is derived from the series paths only when none was passed in;
                    // a null DTO leaves it null.
                    if (importDataSource == null && seriesPathsHolder != null)
                    {
                        var genxDto = DicomDirGenxReader.BuildGenxDto(seriesPathsHolder, this._progressSequenceFactory, compositeXml);
                        if (genxDto != null)
                        {
                            importDataSource = new ImportDataSource(genxDto);
                        }
                    }
                    if (importDataSource != null)
                    {
                        // The GUID read from the image XML is the key that links this file to its
                        // entry in the data source.
                        if (modelGuid != null)
                        {
                            var ie = importDataSource.TryGetMbmImExport(modelGuid.Value);
                            if (ie != null)
                            {
                                mediaDescriptorImportInfo = importDataSource.GetDescriptorImportInfo(ie.DescriptorLogicalName);
                                if (mediaDescriptorImportInfo.HasValue)
                                {
                                    legacyDescriptorLogicalName = mediaDescriptorImportInfo.Value.LogicalName;
                                }
                                if (ie.Parent != null)
                                {
                                    var parent = importDataSource.TryGetMbmImExport(ie.Parent.Value);
                                    // When the entry's parent is an FF.Scan, the parent GUID
                                    // becomes the media identifier.
                                    if (parent != null && parent.DescriptorLogicalName == "FF.Scan")
                                    {
                                        identfier = parent.Guid.ToString();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a data source the GUID from the file is not used, so
                        // TopLevelGuid stays null and ImportFactory creates a new GUID.
                        modelGuid = null;
                    }

                    // The descriptor name from the data source comes first, then the name read
                    // from the DICOM file, then a fallback based on colour.
                    string effectiveDescriptorLogicalName = legacyDescriptorLogicalName
                        ?? CommonImportExportTools.TryGetDescriptorLogicalName(dicomReader)
                        ?? GetFallbackDescriptorLogicalName(dicomReader);

                    // The closure keeps the values resolved here, so the later import reuses the
                    // same descriptor name, GUID and data source.
                    MediaInfo mediaInfo = new MediaInfo(
                        (manager, progressSequenceFactory, parent) =>ImportFactory(manager, parent, streamProvider, effectiveDescriptorLogicalName, modelGuid, mediaDescriptorImportInfo, seriesPathsHolder, importDataSource),
                        streamProvider.Filepath,
                        effectiveDescriptorLogicalName,
                        singleFrameCreationDate,
                        imageByteCount,
                        fileHash,
                        new PreviewImageImportInfo(".png", previewImageStream),
                        patientInfo,
                        false);

                    mediaInfo.TopLevelGuid = modelGuid;
                    mediaInfo.ContainedGuids = CommonImportExportTools.BoilDownToExistingValues(modelGuid);

                    CombiFaceScanBlobs combiFaceScanBlobs = new CombiFaceScanBlobs(dicomReader.CompositeXml());
                    // The identifier comes from the FF.Scan parent if set, otherwise from a
                    // DICOMDIR volume ID, otherwise from the face scan mesh GUID; it may stay
                    // null.
                    mediaInfo.Identifier = identfier ?? DicomDirTools.TryGetVolumeID(dicomReader, seriesPathsHolder, combiFaceScanBlobs) ?? TryGetFacescanID(combiFaceScanBlobs);
                    if (mediaDescriptorImportInfo.HasValue)
                    {
                        mediaInfo.MediaDescriptorImportInfo = mediaDescriptorImportInfo.Value;
                    }
                    return Tuple.Create(mediaInfo, importDataSource);
                }
            }
        }

        /// <summary>
        /// An RGB photometric interpretation maps to Image2D.ColorPhoto; any other value, such as
        /// MONOCHROME2, maps to XRay2D.
        /// </summary>
        private static string GetFallbackDescriptorLogicalName(DicomReader dicomReader)
        {
            bool isColorPhoto = dicomReader.DicomImaging.PhotometricInterpretation == DicomImagingGroup.Photometric_Interpretation.RGB.ToString();
            return isColorPhoto ? "Image2D.ColorPhoto" : "XRay2D";
        }

        /// <summary>
        /// Called through the MediaInfo closure. It returns the target model (the parent tree or a
        /// new scan) with the new raster image added, along with orders, findings, extension media
        /// and chunks for the caller to process.
        /// </summary>
        private MediaLoadResult ImportFactory(IMediaFactory mediaFactory, INewMediaBaseModel parent, IStreamProvider streamProvider, string descriptorLogicalName, Guid? modelGuid, MediaDescriptorImportInfo? descriptorImportInfo, SeriesPathsHolder seriesPathsHolder, ImportDataSource importDataSource)
        {
            // The descriptor has to exist before CreateMediaModel asks for it by logical name.
            if (descriptorImportInfo.HasValue)
            {
                CommonImportExportTools.ImportDescriptorIfNotPresent(_mediaBaseDescriptorManager, descriptorLogicalName, descriptorImportInfo.Value);
            }

            using (Stream workingStream = streamProvider.ProvideStream())
            {
                using (DicomReader dicomReader = new DicomReader(workingStream))
                {
                    XElement imageXml = dicomReader.ImageXml();
                    XDocument compositeXml = dicomReader.CompositeXml();

                    // Reusing the file's GUID keeps the lookups below by rasterImageModelGuid in
                    // step with the data source entries.
                    Guid rasterImageModelGuid = modelGuid ?? Guid.NewGuid();
                    IMediaBaseModel target = (IMediaBaseModel) parent;

                    // Volume category names are replaced by XRay3D.Projection before the name is
                    // refined by parent.
                    descriptorLogicalName = CommonLoadSaveTools.IsVolumeCategory(descriptorLogicalName) ? "XRay3D.Projection" : descriptorLogicalName;
                    descriptorLogicalName = ImproveDescriptorLogicalNameByParent(target, descriptorLogicalName);
                    var rasterImageModel = mediaFactory.CreateMediaModel<IRasterImageModel>(descriptorLogicalName);
                    ((IMediaBaseModelInternal)rasterImageModel).Guid = rasterImageModelGuid;

                    // With no parent, the target is a new scan; the raster model is added to
                    // whichever target was chosen.
                    target = GetTarget(mediaFactory, target, rasterImageModel);
                    ((INewMediaBaseModel)target).AddChild(rasterImageModel);

                    // Legacy metadata is built only for a fresh top-level scan from a series
                    // import.
                    if (parent == null && seriesPathsHolder != null)
                    {
                        BuildLegacyMetadata(seriesPathsHolder, imageXml, compositeXml, target, rasterImageModel);
                    }

                    var orderImports = CommonImportExportTools.GetOrders(ConvertTools.GetNgProperties(imageXml), rasterImageModel);
                    // These findings from the DICOM file are replaced completely, not merged, when
                    // a data source is present.
                    IReadOnlyCollection<FindingImportInfo> findingImportInfos = DicomFindingTools.GetFindings(dicomReader, rasterImageModel.Guid);

                    // The raster model has already been added to the target at this point, so its
                    // own IsInitial value at creation is part of this check.
                    bool isInitial = !target.ChildNodes.Any(it => it.IsInitial);
                    IReadOnlyCollection<ExtensionMediaImportInfo> extensionMediaInfosForParent = null;
                    Dictionary<string, byte[]> chunksForGuid = null;
                    IList<string> toothNumbers = null;
                    if (importDataSource != null)
                    {
                        findingImportInfos = importDataSource.GetFindingImportInfos(rasterImageModelGuid);
                        extensionMediaInfosForParent = importDataSource.GetExtensionMediaInfosForParent(rasterImageModelGuid);
                        chunksForGuid = importDataSource.GetChunksForGuid(rasterImageModelGuid);
                        MediaBaseModelImExport mbmImExport = importDataSource.TryGetMbmImExport(rasterImageModelGuid);
                        // When the data source has an entry for this GUID, its initial flag and
                        // anatomic regions replace the values derived from the file.
                        if (mbmImExport != null)
                        {
                            isInitial = mbmImExport.IsInitial;
                            toothNumbers = mbmImExport.AnatomicRegions;
                        }
                    }

                    // Fallback order: classic regions from DICOM, then a single tooth derived from
                    // take type and regio.
                    if (toothNumbers == null)
                    {
                        toothNumbers = AnatomicRegionConverter.GetClassicRegionsFromDicom(dicomReader) ?? TryGetTeethFromClassicTakeType(imageXml, dicomReader);
                    }

                    ImportRasterImageModel(dicomReader, rasterImageModel, isInitial);
                    // When no tooth numbers were found, ClassicRegions is left as it is.
                    if(toothNumbers != null)
                    rasterImageModel.ClassicRegions = ClassicRegionCollection.Build(toothNumbers);
                    return new MediaLoadResult(target, orderImports, findingImportInfos, extensionMediaInfosForParent, chunksForGuid);
                }
            }
        }

        /// <summary>
        /// The type and regio attributes of the image XML come first; the DICOM modality and
        /// anatomic structure sequence fill in any that are missing. Returns a one-element array,
        /// or null when no tooth number can be derived.
        /// </summary>
        private static string[] TryGetTeethFromClassicTakeType(XElement imageXml, DicomReader dicomReader)
        {
            var takeType = ClassicTakeTypeHelper.SanitizeTakeTypePart((string)imageXml.Attribute("type"));
            takeType = takeType ?? CommonLoadSaveTools.TryGetClassicTypeFromModality(dicomReader);
            var regio = ClassicTakeTypeHelper.SanitizeTakeTypePart((string)imageXml.Attribute("regio")) ?? CommonLoadSaveTools.TryGetClassicRegionFromAnatomicStructureSequence(dicomReader);
            string toothNumber = ClassicTakeTypeHelper.TryGetToothNumberFromTakeTypeAndRegio(takeType, regio);
            if (!string.IsNullOrWhiteSpace(toothNumber))
            {
                return new[] { toothNumber };
            }

            return null;
        }

        /// <summary>
        /// Only the two generic names are refined; for example, XRay2D under an XRay3D.Scan parent
        /// becomes XRay3D.Projection, and other names pass through unchanged.
        /// </summary>
        private static string ImproveDescriptorLogicalNameByParent(IMediaBaseModel parent, string descriptorLogicalName)
        {
            if (descriptorLogicalName != "Image2D.ColorPhoto" && descriptorLogicalName != "XRay2D")
            {
                return descriptorLogicalName;
            }

            if (parent == null)
            {
                return descriptorLogicalName;
            }

            if (parent.MediaDescriptor.LogicalName == "FS.Scan")
            {
                return "FS.Projection";
            }

            if (parent.MediaDescriptor.LogicalName == "XRay3D.Scan")
            {
                return "XRay3D.Projection";
            }

            return descriptorLogicalName;
        }

        /// <summary>
        /// Search order over the parent and all its descendants: the initial volume, then the
        /// initial surface, then an FF.Scan scan, then the parent itself. SingleOrDefault throws if
        /// more than one model matches at any step.
        /// </summary>
        private static IMediaBaseModel GetTarget(IMediaFactory mediaFactory, IMediaBaseModel parent, IRasterImageModel rasterImageModel)
        {
            if (parent == null)
            {
                // With no parent, a new scan is created, typed XRay2D.Scan when the raster image's
                // descriptor is X-ray and Scan otherwise.
                string descriptorLogicalName = rasterImageModel.MediaDescriptor.IsXRay ? "XRay2D.Scan" : "Scan";
                return mediaFactory.CreateMediaModel<IScanModel>(descriptorLogicalName);
            }

            List<IMediaBaseModel> mediaBaseModels = parent.GetSelfAndAllChildrenModels().ToList();
            var volumeModel = mediaBaseModels.OfType<IVolumeModel>().SingleOrDefault(it => it.IsInitial);
            IMediaBaseModel target = volumeModel;
            if (volumeModel == null)
            {
                var surfaceModel = mediaBaseModels.OfType<ISurfaceModel>().SingleOrDefault(it => it.IsInitial);
                target = surfaceModel;
                if (surfaceModel == null)
                {
                    var scanModel = mediaBaseModels.OfType<IScanModel>().SingleOrDefault(it => it.MediaDescriptor.LogicalName == "FF.Scan");
                    target = scanModel ?? parent;
                }
            }

            return target;
        }

        /// <summary>
        /// Reads the pixel data again from this reader, straightens any stored rotation, and
        /// imports the display pixels together with the raw DICOM header as acquisition info.
        /// </summary>
        private static void ImportRasterImageModel(DicomReader dicomReader, IRasterImageModel rasterImageModel, bool isInitial)
        {
            var imageData = dicomReader.GetRasterImageDataAndHeader(true);
            double rotation;
            imageData = GetZeroRotatedImage(dicomReader.ImageXml(), imageData, out rotation);

            AcquisitionInfoSource creationInfo = new AcquisitionInfoSource(new DicomRawInfo(dicomReader.GetHeaderBuffer(), DicomHeaderType.DHT_RASTERIMAGE));
            rasterImageModel.Import(dicomReader.PixelDataForDisplay(imageData.Item1), imageData.Item2, creationInfo);
            rasterImageModel.IsInitial = isInitial;

            // The rotation removed from the pixels is kept on the model.
            rasterImageModel.Rotation = rotation;
        }

        /// <summary>
        /// Scan-level metadata comes from the composite blobs found through the series paths and
        /// goes on the target; image-level metadata comes from the image XML and goes on the raster
        /// model. Each is set only when parsing returns a result.
        /// </summary>
        private static void BuildLegacyMetadata(SeriesPathsHolder seriesPathsHolder, XElement imageXml, XDocument compositeXml, IMediaBaseModel target, IRasterImageModel rasterImageModel)
        {
            var res = DicomDirTools.CreateBlobList(compositeXml, seriesPathsHolder, "NGComponentID", string.Empty);
            LegacyMetadataScan legacyMetadataScan = new LegacyMetadataXMLParser().ParseXMLToMetadataScan(res.Item1, res.Item2);
            if (legacyMetadataScan != null)
            {
                target.Mixin().Set(legacyMetadataScan);
            }

            LegacyMetadataRasterImage lmri = new LegacyMetadataXMLParser().ParseXMLToMetadataImage(imageXml);
            if (lmri != null)
            {
                rasterImageModel.Mixin().Set(lmri);
            }
        }

        /// <summary>
        /// Returns null when there is no face scan; otherwise converts the mesh GUID to a UID
        /// string.
        /// </summary>
        private static string TryGetFacescanID(CombiFaceScanBlobs combi)
        {
            if (!combi.HasFaceScan)
                return null;

            return DicomDirTools.GUIDtoUID(combi.MeshGuid());
        }

        /// <summary>
        /// The rot attribute is an integer in thousandths, negated: for example, rot="90000" gives
        /// rotation -90, and the pixels are rotated by +90. A missing attribute leaves rotation at
        /// 0 and returns the image unchanged, and int.Parse throws on text that is not an integer.
        /// </summary>
        private static Tuple<byte[], RasterImageHeader> GetZeroRotatedImage(XElement imageXml, Tuple<byte[], RasterImageHeader> imageData, out double rotation)
        {
            rotation = 0;
            var dicomReaderRotationString = (string)imageXml.Attribute("rot");
            if (dicomReaderRotationString != null)
            {
                rotation = -1 * (int.Parse(dicomReaderRotationString) / 1000.0);
                // Values almost equal to zero skip the rotation and return the original data.
                if (!FloatingPointExtensions.AlmostEqual(rotation, 0d))
                {
                    IFenterixRasterImage ri = new FenterixRasterImage(imageData.Item2, imageData.Item1);
                    var rotatedImage = ri.Rotate(-rotation);
                    return new Tuple<byte[], RasterImageHeader>(rotatedImage.PixelData, rotatedImage.Header);
                }
            }

            return imageData;
        }
    }
}
