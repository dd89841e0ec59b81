/*
 * Imports a DICOM directory that holds a volume, a face scan (mesh and texture), or both, as one
 * root scan with child scans. GetMediaInfo reads the DICOM header once. From it, it decides
 * whether the input is usable and gathers size, identifier, logical name, thumbnail hash, preview
 * and patient data. Building the models is deferred: closures stored in the MediaInfo call
 * BuildRootScan, which creates the root scan and then runs the volume closure and the face-scan
 * closure in that order, merging their results. When an ImportDataSource is given, its tree guids,
 * descriptor, chunks, findings and extension media are applied; otherwise new guids are generated.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools;
using VelnoLin.Tools.Cryptography;
using static VelnoLin.Tools.Cryptography.HashingAlgorithm;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.GenericImExport;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using Evvovik.MediaStorage.RawInfo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SeriesPathsHolder = Evvovik.MediaImExport.FileImport.Directory.SeriesPathsHolder;

namespace Evvovik.MediaImExport.FileImport.DicomDir {
    /// <summary>
    /// Imports a directory containing a evvovik volume and mesh (= combifacescan).
    /// </summary>
    public class EvvovikVolumeFileImport : IMediaDirectoryFileImporter {
        /// <summary>
        /// Read only by BuildEvvovikVolume, to import a descriptor from the import data source
        /// before the volume is created.
        /// </summary>
        readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

        /// <summary>
        /// Creates a new instance of a <see cref="EvvovikVolumeFileImport"/>.
        /// </summary>
        /// <param name="mediaBaseDescriptorManager"></param>
        public EvvovikVolumeFileImport(IMediaBaseDescriptorManager mediaBaseDescriptorManager) {
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        }

        /// <summary>
        /// Creates a <see cref="MediaInfo"/> based on given information.
        /// </summary>
        /// <param name="streamProvider">Provides the Stream if needed.</param>
        /// <param name="seriesPathsHolder">Holds the FileSystemInfos of all contained files.</param>
        /// <param name="importDataSource">The GenX import data source (null for normal import).</param>
        public Tuple<MediaInfo, ImportDataSource> GetMediaInfo(IStreamProvider streamProvider, SeriesPathsHolder seriesPathsHolder,
            ImportDataSource importDataSource) {
            // This stream serves only the metadata read here. The build closures run after it is
            // disposed, so they ask the same provider for a fresh stream.
            using (Stream stream = streamProvider.ProvideStream()) {
                using (DicomReader dicomReader = new DicomReader(stream)) {
                    // A null result tells the caller that this importer does not handle the input.
                    if (!dicomReader.IsDicomFile()) return null;
                    // The composite XML decides which parts exist, through HasVolume and
                    // HasFaceScan, and supplies the mesh and texture guids.
                    var combi = new CombiFaceScanBlobs(dicomReader.CompositeXml());
                    if (!IsValidMedia(dicomReader, combi, seriesPathsHolder)) return null;

                    // Without an MBM guid or an import source, the empty VolumeTreeGuids leaves
                    // every tree guid null, so each builder falls back to Guid.NewGuid().
                    var treeGuids = TryGetVolumeTreeGuids(importDataSource, dicomReader) ?? new VolumeTreeGuids();

                    // The values below are filled by the volume branch first. The face-scan branch
                    // adds its blob sizes to mediaSize and sets the identifier and logical name
                    // only if the volume branch left them null.
                    long mediaSize = 0;
                    string mediaIdentifier = null;
                    string effectiveLogicalName = null;

                    // Only the volume branch can set this, so a face-scan-only import never
                    // carries a descriptor.
                    MediaDescriptorImportInfo? genxDescriptor = null;
                    string thumbnailHash = null;
                    MediaInfo.CreateImportedMediaModel volumeFactory = null, facescanFactory = null;
                    if (combi.HasVolume) {
                        mediaSize += EvvovikVolumeTools.DoCalculateMemorySize(combi.VolumeNode);

                        // IsValidMedia has already rejected inputs where this lookup returns null,
                        // so a volume input reaching here has an identifier.
                        string volumeID = DicomDirTools.TryGetVolumeID(dicomReader, seriesPathsHolder, combi);
                        mediaIdentifier = volumeID;
                        genxDescriptor = TryGetGenxDescriptor(importDataSource, treeGuids);
                        // Preference order: the import source's descriptor name, then the
                        // descriptor name from the DICOM data as filtered by
                        // TryPreventVolumeLogicalName, then the fixed "XRay3D.Volume".
                        effectiveLogicalName = genxDescriptor?.LogicalName
                            ?? CommonLoadSaveTools.TryPreventVolumeLogicalName(CommonImportExportTools.TryGetDescriptorLogicalName(dicomReader))
                            ?? "XRay3D.Volume";
                        // The thumbnail hash is the MD5 of the volume's middle slice, so it
                        // changes only when that slice's data changes.
                        thumbnailHash = HashingAlgorithm.ComputeHash(EvvovikVolumeTools.LoadMiddleSlice(volumeID,seriesPathsHolder), HashAlgorithmType.Md5);
                        // The closure captures this instance because BuildEvvovikVolume needs the
                        // descriptor manager field.
                        volumeFactory = (factory, progressSequenceFactory, parent) => {
                            return BuildEvvovikVolume(volumeID, effectiveLogicalName, parent, streamProvider, seriesPathsHolder, factory, treeGuids, importDataSource, genxDescriptor);
                        };
                    }
                    if (combi.HasFaceScan) {
                        string meshGuid = combi.MeshGuid();
                        string textureGuid = combi.TextureGuid();

                        // Sizes are taken from the blob files on disk, found by composite guid in
                        // the series paths.
                        long meshSize = CalculateBlobSize(seriesPathsHolder, meshGuid);
                        long textureSize = CalculateBlobSize(seriesPathsHolder, textureGuid);

                        mediaSize += meshSize + textureSize;
                        // With no volume, the identifier is the mesh guid converted to a UID.
                        mediaIdentifier = mediaIdentifier ?? DicomDirTools.GUIDtoUID(meshGuid);
                        effectiveLogicalName = effectiveLogicalName ?? "FS.Surface";
                        facescanFactory = (factory, progressSequenceFactory, parent) => {
                            return FaceScanBuilders.BuildFaceScan(factory, parent, streamProvider, seriesPathsHolder, meshGuid, textureGuid, treeGuids, importDataSource);
                        };
                    }

                    // A fresh root guid is drawn each time this factory runs when the import
                    // source gave none. TopLevelGuid below then stays null.
                    MediaInfo mediaInfo = new MediaInfo((factory, progressSequenceFactory, parent) => {
                        return BuildRootScan(
                            factory,
                            treeGuids.RootScanGuid ?? Guid.NewGuid(),
                            importDataSource,
                            volumeFactory,
                            facescanFactory);
                    }, streamProvider.Filepath, effectiveLogicalName, dicomReader.AcquisitionDateTime(), mediaSize, thumbnailHash, GetPreviewImageInfo(dicomReader), CommonImportExportTools.GetPatientInfoNoFilter(dicomReader), false) {
                        // ContainedGuids keeps only the tree guids that are present, so a plain
                        // import without an import source lists none.
                        Identifier = mediaIdentifier,
                        MediaDescriptorImportInfo = genxDescriptor,
                        TopLevelGuid = treeGuids.RootScanGuid,
                        ContainedGuids = CommonImportExportTools.BoilDownToExistingValues(treeGuids.RootScanGuid, treeGuids.VolumeScanGuid, treeGuids.VolumeGuid,
                            treeGuids.FsScanGuid, treeGuids.SurfaceGuid, treeGuids.MeshGuid, treeGuids.TextureSequenceGuid),
                    };
                    // The second tuple item is null here whatever import source was passed in.
                    return Tuple.Create(mediaInfo, (ImportDataSource)null);
                }
            }
        }

        /// <summary>
        /// Returns a descriptor only when an import source exists, it resolved a volume guid, and
        /// it holds an MBM model for that guid.
        /// </summary>
        private static MediaDescriptorImportInfo? TryGetGenxDescriptor(ImportDataSource importDataSource, VolumeTreeGuids treeGuids) {
            if (importDataSource is null || treeGuids.VolumeGuid is null)
                return null;
            var volumeModel = importDataSource.TryGetMbmImExport(treeGuids.VolumeGuid.Value);
            return volumeModel is not null ? importDataSource.GetDescriptorImportInfo(volumeModel.DescriptorLogicalName) : null;
        }

        /// <summary>
        /// A volume takes precedence. If the composite declares a volume but no volume ID is found,
        /// the input is rejected even when a face scan is also present.
        /// </summary>
        private static bool IsValidMedia(DicomReader dicomReader, CombiFaceScanBlobs combi, SeriesPathsHolder seriesPathsHolder) {
            if (combi.HasVolume) return DicomDirTools.TryGetVolumeID(dicomReader, seriesPathsHolder, combi) != null;
            return combi.HasFaceScan;
        }

        /// <summary>
        /// The MBM guid comes from the image XML. Both it and an import source are needed to
        /// resolve the tree guids.
        /// </summary>
        private static VolumeTreeGuids TryGetVolumeTreeGuids(ImportDataSource importDataSource, DicomReader dicomReader) {
            var mbmGuid = CommonImportExportTools.TryGetMbmGuid(dicomReader.ImageXml());
            if (mbmGuid is null || importDataSource is null) return null;
            return VolumeTreeGuidUtils.GetVolumeTreeGuids(importDataSource, mbmGuid.Value);
        }

        private static MediaLoadResult BuildRootScan(IMediaFactory mediaFactory, Guid guid, ImportDataSource importDataSource, 
            MediaInfo.CreateImportedMediaModel volumeFactory, MediaInfo.CreateImportedMediaModel facescanFactory) {
            // The root is a plain "Scan". The volume and face-scan builders add their own scans
            // beneath it through the parent argument.
            IScanModel scan = mediaFactory.CreateMediaModel<IScanModel>("Scan");
            ((IMediaBaseModelInternal)scan).Guid = guid;

            // Both stay null for an import without an import source.
            IReadOnlyCollection<ExtensionMediaImportInfo> extensionMediaImportInfos = null;
            Dictionary<string,byte[]> chunkDictionary = null;
            if (importDataSource is not null) {
                extensionMediaImportInfos = importDataSource.GetExtensionMediaInfosForParent(guid);
                // Chunks are gathered for the root guid plus every extension media guid under it.
                // A chunk key that two of these guids report is taken once.
                chunkDictionary = new[] { guid }.Concat(extensionMediaImportInfos.Select(it => it.Guid))
                    .SelectMany(importDataSource.GetChunksForGuid).GroupBy(kvp => kvp.Key).ToDictionary(group => group.Key, group => group.First().Value);
            }
            // The root result starts with no orders or findings. Those come from the merged child
            // results.
            var loadResult = new MediaLoadResult(scan, null, null, extensionMediaImportInfos, chunkDictionary);
            // The volume is built and merged before the face scan, so the children are added to
            // the root in that order.
            if (volumeFactory is not null) {
                var importInfo = volumeFactory(mediaFactory, null, (INewMediaBaseModel)scan);
                loadResult = MediaLoadResult.Merge(loadResult, importInfo);
            }
            if (facescanFactory is not null) {
                var importInfo = facescanFactory(mediaFactory, null, (INewMediaBaseModel)scan);
                loadResult = MediaLoadResult.Merge(loadResult, importInfo);
            }
            return loadResult;
        }

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException if the resolved blob path does not exist.
        /// </summary>
        private static long CalculateBlobSize(SeriesPathsHolder seriesPathsHolder, string compositeGUID) {
            return new FileInfo(DicomDirTools.GetPath(seriesPathsHolder, compositeGUID)).Length;
        }

        /// <summary>
        /// The DICOM raster image and its header are turned into a stream tagged as ".png".
        /// </summary>
        private static PreviewImageImportInfo GetPreviewImageInfo(DicomReader dicomReader) {
            var imageDataAndHeader = dicomReader.GetRasterImageDataAndHeader(true);
            Stream imageStream = CommonImportExportTools.CreatePreviewImage(imageDataAndHeader.Item1, imageDataAndHeader.Item2);
            return new PreviewImageImportInfo(".png", imageStream);
        }

        /// <summary>
        /// Builds an "XRay3D.Scan" under the parent, adds the volume beneath it, then attaches
        /// legacy metadata, orders, findings and import-source data.
        /// </summary>
        MediaLoadResult BuildEvvovikVolume(string uid, string descriptorLogicalName, INewMediaBaseModel parent, IStreamProvider directoryStreamProvider,
            SeriesPathsHolder seriesPathsHolder, IMediaFactory mediaFactory, VolumeTreeGuids treeGuids, ImportDataSource importDataSource, MediaDescriptorImportInfo? genxDescriptor) {

            // The volume below is created by descriptorLogicalName, which in this case is the
            // import source's own descriptor name.
            if (genxDescriptor is not null) { // must be done before creating the volume
                CommonImportExportTools.ImportDescriptorIfNotPresent(_mediaBaseDescriptorManager, descriptorLogicalName, genxDescriptor.Value);
            }

            var result = mediaFactory.CreateMediaModel<IScanModel>("XRay3D.Scan");
            var evvovikScanInternal = (IMediaBaseModelInternal)result;
            // Guids fall back to new ones, as at the root, when the import source gave none.
            evvovikScanInternal.Guid = treeGuids.VolumeScanGuid ?? Guid.NewGuid();

            // The scan is attached to the parent before the volume is loaded, so if loading
            // throws, the parent already holds a scan without a volume.
            parent.AddChild(result);

            using (Stream stream = directoryStreamProvider.ProvideStream()) {
                using (DicomReader dicomReader = new DicomReader(stream)) {
                    var volume = mediaFactory.CreateMediaModel<IVolumeModel>(descriptorLogicalName);
                    ((IMediaBaseModelInternal)volume).Guid = treeGuids.VolumeGuid ?? Guid.NewGuid();
                    // The volume's pixel data is read from the series files for this UID, not from
                    // the directory stream.
                    LoadMainVolume(volume, uid, seriesPathsHolder, dicomReader);

                    result.AddChild(volume);

                    // The same pair from LoadSicatImplant feeds two parsers: the scan metadata
                    // goes onto the scan's root node and the volume metadata onto the volume, each
                    // only when the parser returns non-null.
                    var wrapper = EvvovikVolumeTools.LoadSicatImplant(dicomReader, seriesPathsHolder);
                    var metadataScan = new LegacyMetadataXMLParser().ParseXMLToMetadataScan(wrapper.Item1, wrapper.Item2);
                    if (metadataScan !=null) {
                        result.RootNode.Mixin().Set(metadataScan);
                    }
                    var metadataVolume = new LegacyMetadataXMLParser().ParseXMLToMetadataVolume(wrapper.Item1, wrapper.Item2);
                    if (metadataVolume != null) {
                        volume.Mixin().Set(metadataVolume);
                    }
                    // Orders come from the image XML's properties, and findings are keyed by the
                    // volume guid, so both belong to the volume and not to the scan.
                    var orders = CommonImportExportTools.GetOrders(dicomReader.ImageXml().GetNgProperties(), volume);
                    var findings = DicomFindingTools.GetFindings(dicomReader, volume.Guid);
                    var loadResult = new MediaLoadResult(result, orders, findings, null, null);
                    // Import-source data is added to the finished load result in place.
                    TryApplyGenxData(importDataSource, result, volume, loadResult);
                    return loadResult;
                }
            }
        }

        /// <summary>
        /// Collects findings, extension media and chunks for both the scan guid and the volume
        /// guid, copies anatomic regions from the volume's MBM model, and adds it all to the load
        /// result.
        /// </summary>
        private static void TryApplyGenxData(ImportDataSource importDataSource, IScanModel scan, IVolumeModel volumeModel, MediaLoadResult loadResult) {
            if (importDataSource is not null) {
                var findingImportInfos = new[] { scan.Guid, volumeModel.Guid }.SelectMany(importDataSource.GetFindingImportInfos).ToList();
                var extensionMediaImportInfos = new[] { scan.Guid, volumeModel.Guid }.SelectMany(importDataSource.GetExtensionMediaInfosForParent).ToList();
                // Chunks are gathered for the scan, the volume and every extension media guid
                // found just above.
                var chunkDictionary = new[] { scan.Guid, volumeModel.Guid }.Concat(extensionMediaImportInfos.Select(it => it.Guid))
                    .SelectMany(importDataSource.GetChunksForGuid).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                var volumeMbm = importDataSource.TryGetMbmImExport(volumeModel.Guid);
                // Regions are appended to any ClassicRegions the volume already has.
                if (volumeMbm is not null && volumeMbm.AnatomicRegions != null) {
                    volumeModel.ClassicRegions.AddRange(volumeMbm.AnatomicRegions);
                }
                loadResult.AddGenxData(null, findingImportInfos, extensionMediaImportInfos, null, null, chunkDictionary);
            }
        }

        /// <summary>
        /// Sets IsInitial on the volume, then reads every slice file of the series into one buffer
        /// and imports it with the header and the acquisition info taken from the DICOM header
        /// buffer.
        /// </summary>
        private static void LoadMainVolume(IVolumeModel volumeModel, string uid, SeriesPathsHolder seriesPathsHolder, DicomReader dicomReader) {
            AcquisitionInfoSource acquisitionInfoSource = new AcquisitionInfoSource(new DicomRawInfo(dicomReader.GetHeaderBuffer(), DicomHeaderType.DHT_VOLUME));
            volumeModel.IsInitial = true;
            var filesForId = seriesPathsHolder.GetAllPathsBySeries(uid);
            // An empty series or any null path ends the import with a read exception before any
            // buffer is allocated.
            if (filesForId.Count==0 || filesForId.Any(it=>it==null)) {
                throw new FenterixReadException("InputEntityNoReadableDataStream");
            }
            // The header is built from the first slice's reader together with the slice count. For
            // example, 400 files give a 400-slice header.
            var header = EvvovikVolumeTools.GetVolumeHeaderFromSlice(EvvovikVolumeTools.GetReader(filesForId.First()), filesForId.Count);
            // The buffer size comes from the header alone, so the later copy of all slices must
            // fit this size.
            byte[] actualData = new byte[EvvovikVolumeTools.GetVolumeBufferSize(header)];
            EvvovikVolumeTools.CopyVolumeSlicesToBuffer(filesForId, actualData);
            volumeModel.Import(header, acquisitionInfoSource, actualData);
        }
    }
}
