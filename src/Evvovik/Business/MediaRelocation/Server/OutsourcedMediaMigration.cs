/*
 * Rebuilds a media tree that comes back from outsourced storage, using the database rows and the
 * files under the pdata folder. Migrate runs in one repository transaction. It loads the root by
 * GUID and may retype it. For Scan roots, MigrateScan gathers the patient's tree and then runs, in
 * this order, EmendVolumeScanTreeGuids (GUIDs and parents from desc.xml), FindHiddenData (inserts
 * media found only on disk) and CleanupScanNodes (prunes empty scan nodes). Absolute paths are
 * _pdataPath plus each media's relative path, and descriptors come from a list loaded once at
 * construction. InMigrationMode only silences the logger, and messages still collect in the
 * returned Response objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using System.IO;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace Evvovik.Business.MediaRelocation.Server {
    /// <summary>
    /// The repository, the pdata root and the descriptor list are fixed at construction, so one
    /// instance serves one pdata root and one descriptor snapshot. InMigrationMode is the only
    /// member that changes after construction, and callers toggle it to switch logging off during
    /// bulk runs.
    /// </summary>
    public class OutsourcedMediaMigration : IOutsourcedMediaMigration {
        #region members

        /// <summary>
        /// Root folder prepended to every relative media path. A trailing backslash is added when
        /// it is missing, so "C:\p" and "C:\p\" both work for path building. LocateFaceScanBlobs
        /// cuts exactly this many characters off absolute paths to make them relative.
        /// </summary>
        private readonly string _pdataPath;
        /// <summary>
        /// Snapshot of the descriptor rows taken in the constructor. Most lookups use
        /// FirstOrDefault and yield null when a LogicalName is absent. The First call in
        /// EmendVolumeScanTreeGuids throws instead. Descriptors added to the DB after construction
        /// are not seen through this list.
        /// </summary>
        private readonly IList<MediaBaseDescriptorDto> _mediaBaseDescriptorDtos;
        private readonly ILogger _logger;
        /// <summary>
        /// Every search, insert, update, save, delete and the transaction in Migrate go through
        /// this repository, so all writes made during one Migrate call share that transaction.
        /// </summary>
        private readonly NHibernateDataRepository _sidexisRepository;

        /// <summary>
        /// desc.xml files hold a FOLDERDESC root element whose PMName and id attributes supply
        /// GUIDs, volume indexes and component subfolder names.
        /// </summary>
        private const string DESCRIPTION_XML_FILENAME = "desc.xml";
        /// <summary>
        /// Properties.xml files hold PROPERTY name/value pairs that mark hidden facescan entries,
        /// volumes, series ids and the 2D raw composite type.
        /// </summary>
        private const string PROPERTIES_XML_FILENAME = "Properties.xml";

        #region .ctor

        /// <summary>
        /// The strategy object is created only to obtain the repository and the logger. The
        /// assertion stops construction if the strategy provides no repository, before the
        /// descriptor list is read through it.
        /// </summary>
        public OutsourcedMediaMigration(INHibernateSessionFactory sessionFactory, string pdataPath, ILoggerService loggerService) {
            var migrationStrategy = new DataMigrationStrategy(sessionFactory, loggerService);
            _sidexisRepository = migrationStrategy.SidexisRepository;
            Assertion.NotNull(_sidexisRepository, () => _sidexisRepository);
            
            _logger = migrationStrategy.Logger;
            _pdataPath = pdataPath;
            // Copied into a List so that the cached descriptors can be filtered with LINQ for the
            // lifetime of the instance, independent of later repository calls.
            _mediaBaseDescriptorDtos = new List<MediaBaseDescriptorDto>(_sidexisRepository.GetAll<MediaBaseDescriptorDto>(0, 0));
            // Logging is on by default. Callers set InMigrationMode to true when only the Response
            // messages are wanted.
            InMigrationMode = false;
        }

        #endregion
        #endregion
        #region public methods

        /// <summary>
        /// When true, the Info and Warn calls guarded by this flag are skipped, while the same
        /// texts are still appended to the Response objects. Some error paths log regardless, such
        /// as Migrate, GetMediaBaseFilePath, LocateFaceScanBlobs and the series-id scanners.
        /// </summary>
        public bool InMigrationMode { get; set; }

        /// <summary>
        /// Runs in one transaction. It may retype a facescan-mesh Image2D root as a Scan and
        /// rebuild face trees. It then resets the outsourcing fields of every media under the root
        /// to "-". An unknown GUID or a media with no descriptor throws, so nothing is committed.
        /// </summary>
        public void Migrate(Guid mediaRootGuid) {
            // An empty GUID is rejected before the transaction callback is entered, so no query
            // runs for it.
            ArgumentAssert.NotEmptyGuid(mediaRootGuid, "mediaRootGuid");

            //flags all media relevant tables considering a single entity or a tree on media as outsourced
            _sidexisRepository.InvokeInTransactionContext(() => {

                // The root is matched by its GUID column. FirstOrDefault means that if several
                // rows share the GUID, only the first returned row is processed.
                var queryList = new AndQueryList();
                queryList.AddQueryEntry("Guid", mediaRootGuid);
                var mediaBaseDto = _sidexisRepository.Search<MediaBaseDto>(queryList, 0, 0).FirstOrDefault();

                if (mediaBaseDto != null) {
                    var mediaBaseDescriptorDto = mediaBaseDto.Descriptor;
                    if (mediaBaseDescriptorDto == null)
                    {
                        var msg = string.Format("No descriptor for media with GUID {0} found.", mediaRootGuid);
                        _logger.Error(msg);
                        throw new FenterixInvalidDataException(msg);
                    }

                    // A facescan-mesh Image2D is moved onto the "Scan" descriptor before the
                    // category check below. The local variable is reloaded so that the Face test
                    // sees the new descriptor.
                    if (mediaBaseDescriptorDto.LogicalName == "Image2D" && DetectXvSpecialType(mediaBaseDto, 0) == 2) {
                        // The Scan descriptor is searched in the database rather than in the
                        // cached list. A Scan descriptor that was added after construction is
                        // therefore still found here.
                        var descriptorQueryList = new AndQueryList();
                        descriptorQueryList.AddQueryEntry("LogicalName", "Scan");
                        var scanMediaBaseDescriptorDto = _sidexisRepository.Search<MediaBaseDescriptorDto>(descriptorQueryList, 0, 0).FirstOrDefault();
                        if (scanMediaBaseDescriptorDto == null)
                        {
                            var msg = string.Format("Migrate: No media descriptor with Logicalname {0} found.", "Scan");
                            _logger.Error(msg);
                            throw new FenterixReadException(msg);
                        }

                        // Update persists the new descriptor. The in-memory object carries it too,
                        // and that object is what GetMediaTree's "Scan" check inside MigrateScan
                        // reads.
                        mediaBaseDto.Descriptor = scanMediaBaseDescriptorDto;
                        _sidexisRepository.Update(mediaBaseDto);
                        //fs-Only scenario. Set new descriptor for saving filepath!
                        mediaBaseDescriptorDto = mediaBaseDto.Descriptor;
                    }

                    // Only Scan-category roots get the tree rebuild. Other roots go straight to
                    // the field reset below, so for them Migrate only clears the outsourcing
                    // fields.
                    if (mediaBaseDescriptorDto.Category == MediaCategory.Scan) {
                        MigrateScan(mediaBaseDto);
                    }
                    
                    // Rows are selected by RootNode rather than by Parent links, so every row
                    // stamped with this root is reset whatever its depth in the tree.
                    var allMediaQueryList = new AndQueryList();
                    allMediaQueryList.AddQueryEntry("RootNode", mediaRootGuid);
                    var allMediaForThisRootNode = _sidexisRepository.Search<MediaBaseDto>(allMediaQueryList, 0, 0);

                    // Each row is updated one by one inside the transaction. An exception from any
                    // Update aborts the callback, so no partial reset is committed.
                    foreach (var mediaBase in allMediaForThisRootNode) {
                        // "-" marks a field as cleared. OutsourcedDate is the only field set to
                        // null.
                        mediaBase.OutsourcedLocation = "-";
                        mediaBase.OutsourcingType = "-";
                        mediaBase.OutsourcingVolume = "-";
                        mediaBase.OutsourcedFile = "-";
                        mediaBase.OutsourcedDate = null;
                        _sidexisRepository.Update(mediaBase);
                    }
                }
                else {
                    var msg = string.Format("No media with GUID {0} found.", mediaRootGuid);
                    _logger.Error(msg);
                    throw new FenterixReadException(msg);
                }
            });
        }

        #endregion

        #region private methods

        /// <summary>
        /// Requires a patient key and at least one media for that patient. The tree is built from
        /// this patient's media only, and a patient with no media is skipped with a warning.
        /// </summary>
        private void MigrateScan(MediaBaseDto rootScanDto) {
            // Without a patient key the patient's media cannot be loaded, so the whole rebuild is
            // skipped with a warning. Migrate still goes on to reset the outsourcing fields
            // afterwards.
            if (!rootScanDto.PatientKey.HasValue) {
                _logger.Warn(string.Format("Media: {0} - has no patient key.", rootScanDto.Key));
                return;
            }

            // The patient's whole media set is loaded once. GetMediaTree then follows Parent links
            // in memory over this list, without further queries.
            var allMediaBaseDtos = GetAllMediaForPatient(rootScanDto.PatientKey.Value);
            if (allMediaBaseDtos.Count == 0) {
                _logger.Warn(string.Format("Patient: {0} - No media found.", rootScanDto.PatientKey));
                return;
            }


            //Detecting and filling metadata of hidden xrayVolume and facescan dataset
            if (rootScanDto.Descriptor.Category.Equals(MediaCategory.Scan)) {

                // For a root whose descriptor LogicalName is "Scan", the tree holds children,
                // grandchildren and great-grandchildren but not the root itself.
                // EmendVolumeScanTreeGuids therefore only finds a Scan-category item if one of
                // those descendants has that category.
                var volumeScanTree = GetMediaTree(rootScanDto, allMediaBaseDtos);
                // Volumes whose TIFF macro block reports a component id or an empty descriptor are
                // really projections, so they get the XV projection descriptor and the raster file
                // type.
                foreach (var mediaBaseDto in volumeScanTree) {
                    // The Descriptor null check comes first so that the Category access cannot
                    // fail for rows without a descriptor. DetectXvSpecialType then reads the
                    // file's TIFF trailer from disk for each candidate volume.
                    if (mediaBaseDto.Descriptor != null
                        && mediaBaseDto.Descriptor.Category == MediaCategory.Volume
                        && DetectXvSpecialType(mediaBaseDto, 0) == 0) {
                        // The XV projection descriptor is matched by ClassicTakeType and
                        // LogicalName together. The volume filter in EmendVolumeScanTreeGuids
                        // works on Descriptor.Category, so this retyping takes the item out of the
                        // volume list there as long as the new category is not Volume.
                        mediaBaseDto.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.ClassicTakeType == "XV" && x.LogicalName.Equals("XRay3D.Projection"));
                        mediaBaseDto.FileType = "XG.RasterImage";
                        _sidexisRepository.Update(mediaBaseDto);
                    }
                }

                // The GUIDs must be corrected before the hidden-data search, because that search
                // matches DB rows by GUID and attaches found volumes to the XRay3D.Scan picked
                // below.
                EmendVolumeScanTreeGuids(volumeScanTree);

                // The Response returned by EmendVolumeScanTreeGuids is not read here. Only its
                // repository writes and its in-memory GUID and Parent changes carry forward to the
                // selection below.
                MediaBaseDto rootMediaBaseDto;

                // The XRay3D.Scan in the tree becomes the parent of hidden volumes. Without one,
                // the face scan itself is used.
                rootMediaBaseDto = volumeScanTree.Where(mediaBaseDto => mediaBaseDto.Descriptor.LogicalName.Equals("XRay3D.Scan")).FirstOrDefault();
                if (rootMediaBaseDto == null) {
                    rootMediaBaseDto = rootScanDto;
                }

                // Two roots are passed. rootScanDto supplies the patient, order and outsourcing
                // values and the RootNode of new rows. rootMediaBaseDto decides which data folder
                // is scanned and which GUID hidden volumes take as Parent.
                FindHiddenData(rootScanDto, rootMediaBaseDto);
                // Runs last so that it sees the children as re-parented by the steps above.
                CleanupScanNodes(rootScanDto);
            }
        }

        /// <summary>
        /// Returns 2 for a facescan mesh ("FS.Projection" descriptor in the macro block). It
        /// returns 1 when the file has no macro block, or has one without a component id and
        /// without a usable descriptor. It returns 0 when a component id exists, when the path is
        /// empty, or when a PROPERTIES block carries no descriptor name. parentKey is not used.
        /// </summary>
        public int DetectXvSpecialType(MediaBaseDto mediaBaseDto, int parentKey) {
            // A null FilePath also passes this check, and the lookup then relies on GetFilePath
            // for the path.
            if (mediaBaseDto.FilePath != string.Empty) {
                // For example, a relative path "a\b.tif" under pdata "C:\p" reads "C:\p\a\b.tif".
                // A missing file makes GetMacroBlock return empty, and the method then returns 1.
                var macroBlock = GetMacroBlock(GetAbsoluteMediaFolderPath(mediaBaseDto));
                if (string.IsNullOrEmpty(macroBlock)) {
                    return 1;
                }
                // Any NGComponentID found in the macro block returns 0 straight away, whatever the
                // PROPERTIES section contains.
                if (string.IsNullOrEmpty(GetNgComponentId(macroBlock))) {
                    // MacroBlockContainsProperties only checks that a "<PROPERTIES>" tag is
                    // present. The descriptor name is then read from the XML embedded inside that
                    // tag.
                    if (MacroBlockContainsProperties(macroBlock)) {
                        var descriptorLogicalName = GetDescriptorPropertyFromMacroBlock(macroBlock);
                        if (descriptorLogicalName == "FS.Projection") {
                            return 2; //FacescanMesh
                        }
                        // Empty here also covers embedded XML that failed to parse, because
                        // GetDescriptorPropertyFromMacroBlock returns empty on any parse error.
                        if (string.IsNullOrEmpty(descriptorLogicalName)) {
                            return 0;
                        }
                    }
                    // A non-empty descriptor name other than FS.Projection reaches this line, as
                    // does a macro block without PROPERTIES.
                    return 1;
                }
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Takes the GUIDs from desc.xml files beside the scan data and rewires Parent links: the
        /// scan is the parent of the volumes, and the first volume (index 0) is the parent of the
        /// projections. Warnings and infos go into the response. Errors reported by the XML helpers
        /// also land in BoolResult.
        /// </summary>
        public Response<EmendResponseData> EmendVolumeScanTreeGuids(IList<MediaBaseDto> volumeScanTree) {
            // innerResult is handed to every SetXgMediaGuidFromXml call so that their warnings and
            // errors accumulate in one object. CopyFrom is applied to result after each call, and
            // BoolResult mirrors innerResult.Result.
            var innerResult = new Response<bool>() { Succeeded = true, Result = true};
            var result = new Response<EmendResponseData> { Succeeded = true, Result = new EmendResponseData() };

            // A null or empty tree returns a successful result without any message.
            if (volumeScanTree == null || volumeScanTree.Count == 0)
                return result;

            // Only the first Scan-category item is used as the scan. Further scans in the same
            // tree are neither re-keyed nor used as parents.
            var scanDto =
                volumeScanTree.Where(mediaBaseDto => mediaBaseDto.Descriptor.Category.Equals(MediaCategory.Scan)).FirstOrDefault();
            if (scanDto == null) {
                if (!InMigrationMode) {
                    _logger.Warn("EmendVolumeScanTreeGuids - No scan in this media tree.");
                }
                result.AppendWarning("EmendVolumeScanTreeGuids - No scan in this media tree.");
                return result;
            }
            // For example, a scan at "C:\p\x\s.tif" is searched in "C:\p\x\s". An empty relative
            // path gives an empty string, which leads to the warning below.
            var path = GetDirectoryWithoutExtension(GetAbsoluteMediaFolderPath(scanDto));

            if (string.IsNullOrEmpty(path)) {
                result.AppendWarning("EmendVolumeScanTreeGuids - Patient: {0} - Scan: id {1} filepath not found", scanDto.PatientKey, scanDto.Key);
                return result;
            }

            // Every desc.xml and series-id search in this method starts at this folder and
            // descends into its subfolders.
            var rootSubDirectory = new DirectoryInfo(path);

            var tempScanGuid = scanDto.Guid;
            // A scan with descriptor XRay3D.Scan is matched to a FOLDERDESC with PMName "Scan".
            // Other scan descriptors are matched by a PMName that contains the category name.
            var migratedScanGuid = SetXgMediaGuidFromXml(rootSubDirectory, scanDto, result: innerResult);
            result.CopyFrom(innerResult);
            result.Result.BoolResult = innerResult.Result;
            // When no GUID is found in XML, only the in-memory scan gets a new GUID. That change
            // is not passed to Update here, and the method returns before any volume or projection
            // is touched.
            if (migratedScanGuid.Equals(Guid.Empty)) {
                scanDto.Guid = Guid.NewGuid();
                var msg = string.Format("Patient: {0} - Media: {1} - New GUID for xg scan created: {2}", scanDto.PatientKey, scanDto.Key, scanDto.Guid);
                result.AppendInfo(msg);
                if (!InMigrationMode) {
                    _logger.Info(msg);
                }
                return result;
            }
            // This line is reached only when a GUID was found. The scan's GUID is therefore
            // persisted before any child is re-parented to it.
            _sidexisRepository.Update(scanDto);

            // Volumes are ordered by key, so the lowest key maps to series index 0, the overview.
            var volumeScanOrdered = volumeScanTree.Where(mediaBaseDto => mediaBaseDto.Descriptor.Category.Equals(MediaCategory.Volume)).OrderBy(i => i.Key).ToList();

            // Without volume rows, the scan GUID is reported back and the method ends after
            // re-parenting. Projections are then left untouched and no volume is marked initial.
            if (!volumeScanOrdered.Any()) {
                if (!InMigrationMode) {
                    _logger.Warn("EmendVolumeScanTreeGuids - No volumes in this media tree.");
                }
                
                result.AppendInfo("EmendVolumeScanTreeGuids - No volumes in this media tree.");
                result.Result.ScanWithoutVolume = scanDto.Guid;
                // tempScanGuid holds the scan GUID from before the XML lookup, so children that
                // still point at the old GUID are moved to the migrated one.
                var volumes = volumeScanTree.Where(x => x.Parent.Equals(tempScanGuid)).ToList();
                foreach (var volume in volumes) {
                    volume.Parent = migratedScanGuid;
                    var msg = string.Format("EmendVolumeScanTreeGuids - Ensure consistency: (Patient: {0}) Set parent of Media {1} to new scan guid {2}.",
                                            volume.PatientKey, volume.Key, migratedScanGuid);
                    if (!InMigrationMode) {
                        _logger.Info(msg);
                    }
                    result.AppendInfo(msg);
                    _sidexisRepository.Update(volume);
                }
                return result;
            }

            // Set only where a volume becomes the initial one: in the single-dataset branch, or at
            // index 0 in the loop below.
            Guid rootVolumeGuid = Guid.Empty;

            //set 3D-XG guids
            //Vol detail seriesIds are concacenated in a list.
            var volumeSeriesIds = FindSeriesId(rootSubDirectory);
            //In some cases there are more volume DTOs than volume data.
            if (volumeSeriesIds.Count == 0) //This may happen in single-datasets scenario where Vol-detail datasets does not exist.
            {
                // Single-dataset case: the volume with the lowest key is kept as the initial
                // volume, and every other volume DTO is deleted.
                volumeSeriesIds = FindSeriesIdByPmName(rootSubDirectory);
                // For example, PMNames "Volume_000" and "Volume_001" give the ids [0, 1]. With
                // volume rows keyed 5, 7 and 9, rows 7 and 9 are deleted, and row 5 is matched
                // against "Volume_000" below.
                if (volumeSeriesIds.Count > 0) {
                    var minIdDbVolumeDto = volumeScanOrdered.MinBy(x => x.Key);
                    volumeScanOrdered.Remove(minIdDbVolumeDto);
                    foreach (var volumeDto in volumeScanOrdered) {
                        _sidexisRepository.Delete(volumeDto);
                    }
                    // The parent is set in memory first. It is persisted by the Update in the
                    // success branch, or it is dropped together with the row by the Delete.
                    minIdDbVolumeDto.Parent = migratedScanGuid;

                    // Index 0 is passed explicitly, so only a FOLDERDESC with PMName "Volume_000"
                    // can supply this volume's GUID.
                    Guid newVolumeGuid = SetXgMediaGuidFromXml(rootSubDirectory, minIdDbVolumeDto, 0, result: innerResult);
                    result.CopyFrom(innerResult);
                    result.Result.BoolResult = innerResult.Result;
                    if (newVolumeGuid.Equals(Guid.Empty)) {
                        var msg = string.Format("Patient: {1} - Media: {0} (Volume) - No volume-data found. Removing dataset...",
                            minIdDbVolumeDto.Key, minIdDbVolumeDto.PatientKey);
                        if (!InMigrationMode) {
                            _logger.Warn(msg);
                        }
                        result.AppendWarning(msg);
                        _sidexisRepository.Delete(minIdDbVolumeDto);
                    }
                    else {
                        minIdDbVolumeDto.IsInitial = true;
                        rootVolumeGuid = newVolumeGuid;
                        _sidexisRepository.Update(minIdDbVolumeDto);
                    }
                }
            }
            else {
                // With more series on disk than volume rows, only the row with the lowest key is
                // kept. It then takes series index 0.
                if (volumeSeriesIds.Count > volumeScanOrdered.Count)
                {
                    MediaBaseDto minIdMediaBase = volumeScanOrdered.MinBy(x => x.Key);
                    volumeScanOrdered.Remove(minIdMediaBase);
                    foreach (var orderedVolumes in volumeScanOrdered)
                    {
                        //To ensure cleanliness delete all others
                        _sidexisRepository.Delete(orderedVolumes);
                    }
                    // The list is rebuilt with only the kept row, so the loop below processes a
                    // single volume at index 0, which takes the lowest series id.
                    volumeScanOrdered.Clear();
                    volumeScanOrdered.Add(minIdMediaBase);
                }
                // volumeIndex counts only the rows that reach the end of the loop body. The
                // 'continue' below leaves it unchanged, so a later row takes the series index that
                // was skipped.
                int volumeIndex = 0; //0 = Overview;
                // For example, with the ids [0, 2] and rows keyed 3 and 4, row 3 takes
                // "Volume_000" and becomes initial. Row 4 takes "Volume_002" and gets the file
                // type "XG.Volume.2".
                foreach (var volumeDto in volumeScanOrdered)
                {
                    // Every row in the loop gets the migrated scan as parent, including rows that
                    // are deleted or retyped as projections further down.
                    volumeDto.Parent = migratedScanGuid;
                    Guid newVolumeGuid = Guid.Empty;
                    string fileType = string.Empty;

                    // A row beyond the end of the series list gets no GUID lookup. newVolumeGuid
                    // then stays empty unless the row is turned into a projection in the branch
                    // below.
                    if (volumeIndex < volumeSeriesIds.Count) {
                        var seriesIdFromList = volumeSeriesIds[volumeIndex];
                        newVolumeGuid = SetXgMediaGuidFromXml(rootSubDirectory, volumeDto, seriesIdFromList, result: innerResult);
                        fileType = string.Format("XG.Volume.{0}", seriesIdFromList);
                    }
                    else if (System.IO.File.Exists(GetAbsoluteMediaFolderPath(volumeDto))) {
                        var projectionDescriptorDto = _mediaBaseDescriptorDtos.First(x => x.LogicalName == "XRay3D.Projection");
                        volumeDto.Descriptor = projectionDescriptorDto;
                        volumeDto.FileType = "XG.RasterImage";
                        continue;
                    }

                    //When the not saving Vol-Detail-Xml-Datafile(s) delete it
                    if (newVolumeGuid.Equals(Guid.Empty)) {
                        var msg = string.Format("Patient: {1} - Media: {0} (Volume) - No volume-data found. Removing dataset...",
                            volumeDto.Key, volumeDto.PatientKey);
                        if (!InMigrationMode)
                        {
                            _logger.Warn(msg);
                        }
                        result.AppendWarning(msg);
                        _sidexisRepository.Delete(volumeDto);
                    }
                    else 
                    {
                        // Only index 0 becomes the initial volume and the parent of projections.
                        // Detail volumes get the file type "XG.Volume.<seriesId>".
                        volumeDto.IsInitial = volumeIndex == 0;
                        if (volumeDto.IsInitial) {
                            rootVolumeGuid = newVolumeGuid;
                        }
                        if (volumeIndex > 0) {
                            volumeDto.FileType = fileType; 
                        }
                        _sidexisRepository.Update(volumeDto);
                    }
                    volumeIndex ++;
                }
            }

            //set projections  
            var allProjectionsDtos = volumeScanTree.Where(mediaBaseDto => mediaBaseDto.Descriptor.Category.Equals(MediaCategory.RasterImage)).ToList();
            // Missing projections end the method with a warning. Missing volumes above were only
            // reported as info.
            if (!allProjectionsDtos.Any()) {
                if (!InMigrationMode)
                {
                    _logger.Warn("EmendVolumeScanTreeGuids - No projections in this media tree.");
                }
                result.AppendWarning("EmendVolumeScanTreeGuids - No projections in this media tree.");
                return result;
            }

            foreach (var mediaBaseDto in allProjectionsDtos) {
                // If no volume was assigned, rootVolumeGuid stays Guid.Empty and the projections
                // get an empty parent.
                mediaBaseDto.Parent = rootVolumeGuid;
                // The returned GUID is ignored. A projection without a matching desc.xml keeps its
                // current GUID but still gets the new parent and is updated.
                SetXgMediaGuidFromXml(rootSubDirectory, mediaBaseDto, result: innerResult);
                result.CopyFrom(innerResult);
                result.Result.BoolResult = innerResult.Result;
                _sidexisRepository.Update(mediaBaseDto);
            }

            return result;
        }

        /// <summary>
        /// Scans for Properties.xml files under the XG root's data folder and inserts the entries
        /// that are not yet in the DB. Known entries with the same root are dropped. Entries whose
        /// GUID is taken get a fresh GUID, and their hidden children are re-pointed to it. Returns
        /// flags for what was found.
        /// </summary>
        public Response<FindHiddenDataResponseData> FindHiddenData(MediaBaseDto rootMediaBaseDto, MediaBaseDto xgRootMediaBaseDto) {
            // innerResult collects the messages of the directory scan. outerResult carries them
            // back to the caller together with the found-flags.
            var innerResult = new Response<bool>() { Succeeded = true, Result = true};
            var outerResult = new Response<FindHiddenDataResponseData>() { Succeeded = true, Result = new FindHiddenDataResponseData()};

            // A null root or a root whose category is not Scan ends with an empty success result
            // and no scan.
            if (rootMediaBaseDto == null || !rootMediaBaseDto.Descriptor.Category.Equals(MediaCategory.Scan)) {
                return outerResult;
            }
            outerResult.AppendInfo("Searching for hidden data...");

            // For example, an XG root at "a\b.tif" under pdata "C:\p" scans "C:\p\a\b" and every
            // folder below it.
            var scanDirectoryWithoutExtension = GetDirectoryWithoutExtension(GetAbsoluteMediaFolderPath(xgRootMediaBaseDto));
            var dataStreamsRootDir = new DirectoryInfo(scanDirectoryWithoutExtension);
            // rootMediaBaseDto.Guid becomes the RootNode of found volumes and the Parent of found
            // FS.Scan entries.
            var hiddenMediaBaseDtos = DetectHiddenElements(dataStreamsRootDir, rootMediaBaseDto.Guid, innerResult);
            outerResult.CopyFrom(innerResult);
            outerResult.Result.BoolResult = innerResult.Result;
            var msgs = "Searching for hidden data done.";
            outerResult.AppendInfo(msgs);

            outerResult.AppendInfo("Validating found elements...");
            if (!InMigrationMode) {
                _logger.Info(msgs);
                _logger.Info("Validating found elements...");
            }

            if (hiddenMediaBaseDtos.Count > 0) {
                // Entries already stored under this root are gathered here and removed after the
                // loop, because removing them inside the foreach would break its enumeration.
                IList<MediaBaseDto> uuidsWithAccordingMetadata = new List<MediaBaseDto>();
                //detect uuid switches and validate
                foreach (var mediaBaseDto in hiddenMediaBaseDtos) {
                    // The patient key is set first, because IsMediaKnown and
                    // HasFoundMediaDifferentRootNode both filter on it.
                    mediaBaseDto.PatientKey = rootMediaBaseDto.PatientKey;
                    // A known media with a different root node is not skipped. It falls through
                    // and gets a new GUID below, because its GUID is in use.
                    if (IsMediaKnown(mediaBaseDto)) {
                        if (HasFoundMediaDifferentRootNode(mediaBaseDto, rootMediaBaseDto)) {
                            outerResult.AppendInfo("Patient: {0} - hidden media({1}) {2} already known but associated to another root node {3}. Keep it and use a new created guid...", rootMediaBaseDto.PatientKey, mediaBaseDto.Descriptor.Category, mediaBaseDto.Guid, rootMediaBaseDto.Guid);
                        }
                        else {
                            outerResult.AppendInfo("Patient: {0} - hidden media({1}) {2} already known. Continue processing...", rootMediaBaseDto.PatientKey, mediaBaseDto.Descriptor.Category, mediaBaseDto.Guid);
                            uuidsWithAccordingMetadata.Add(mediaBaseDto);
                            continue;
                        }
                    }

                    // For example, hidden entry G has a child whose Parent is G. If G is already
                    // taken in the DB, the entry gets a new GUID G', the child's Parent becomes
                    // G', and the stored row with G is left as it is.
                    var originalGuid = mediaBaseDto.Guid;
                    if (IsMediaGuidInUse(originalGuid)) {
                        mediaBaseDto.Guid = Guid.NewGuid();
                        msgs = string.Format("Patient: {0} - Media: {1} - Guid {2} already in use. Created new guid: {3}", rootMediaBaseDto.PatientKey, rootMediaBaseDto.Key, originalGuid, mediaBaseDto.Guid);
                        if (!InMigrationMode) {
                            _logger.Info(msgs);
                        }
                        outerResult.AppendInfo(msgs);
                        // Children found in the same scan are re-pointed to the new GUID, so the
                        // parent links among hidden entries stay consistent.
                        var dependentMediaBaseDtos = hiddenMediaBaseDtos.Where(x => x.Parent == originalGuid).ToList();
                        if (dependentMediaBaseDtos.IsNotNullOrEmpty()) {
                            foreach (var dependentMediaBaseDto in dependentMediaBaseDtos) {
                                dependentMediaBaseDto.Parent = mediaBaseDto.Guid;
                                msgs = string.Format("Patient: {0} - Media:{1} - Switching ParentGuid from {2} to guid {3}", rootMediaBaseDto.PatientKey, dependentMediaBaseDto.Key, originalGuid, mediaBaseDto.Guid);
                                if (!InMigrationMode) {
                                    _logger.Info(msgs);
                                }
                                outerResult.AppendInfo(msgs);
                            }
                        }
                    }
                }
                foreach (var mediaBaseDto in uuidsWithAccordingMetadata) {
                    hiddenMediaBaseDtos.Remove(mediaBaseDto);    
                }
                
                msgs = "Validation done.";
                outerResult.AppendInfo(msgs);
                if (!InMigrationMode) {
                    _logger.Info(msgs);
                }

                // The start and end notices are added only when something is left to insert.
                if (hiddenMediaBaseDtos.Count > 0) {
                    msgs = "Updating database...";
                    outerResult.AppendInfo(msgs);
                    if (!InMigrationMode) {
                        _logger.Info(msgs);
                    }
                }

                // Each remaining entry is inserted as a new row. It inherits order, anatomic
                // regions, visibility, deletion and outsourcing state from rootMediaBaseDto, while
                // OutsourcedFile and PreviewFilePath are blanked.
                foreach (var mediaBaseDto in hiddenMediaBaseDtos) {
                    mediaBaseDto.OrderId = rootMediaBaseDto.OrderId;
                    mediaBaseDto.PreviewFilePath = string.Empty;
                    mediaBaseDto.AnatomicRegions = rootMediaBaseDto.AnatomicRegions;

                    // Hidden volumes hang under the XG root. The file path is the root path plus
                    // ".TIF". All other hidden entries become initial nodes under the root.
                    if (mediaBaseDto.Descriptor.Category == MediaCategory.Volume) {
                        mediaBaseDto.IsInitial = false;
                        // For example, a root FilePath "a\b.tif" gives every hidden volume the
                        // path "a\b.tif.TIF".
                        mediaBaseDto.FilePath = rootMediaBaseDto.FilePath + ".TIF";
                        mediaBaseDto.Parent = xgRootMediaBaseDto.Guid;
                    }
                    else {
                        // Non-volume entries keep the Parent read from Properties.xml, or rootGuid
                        // for FS.Scan. The root's creation time replaces any CreationTimeStamp
                        // parsed from the file.
                        mediaBaseDto.IsInitial = true;
                        mediaBaseDto.CreationTimeStamp = rootMediaBaseDto.CreationTimeStamp;
                        mediaBaseDto.RootNode = rootMediaBaseDto.Guid;
                    }
                    mediaBaseDto.OutsourcedDate = rootMediaBaseDto.OutsourcedDate;
                    mediaBaseDto.OutsourcedFile = string.Empty;
                    mediaBaseDto.OutsourcedLocation = rootMediaBaseDto.OutsourcedLocation;
                    mediaBaseDto.OutsourcingType = rootMediaBaseDto.OutsourcingType;
                    mediaBaseDto.OutsourcingVolume = rootMediaBaseDto.OutsourcingVolume;
                    mediaBaseDto.InsourcedDate = rootMediaBaseDto.InsourcedDate;
                    mediaBaseDto.DeletionDate = rootMediaBaseDto.DeletionDate;
                    mediaBaseDto.IsDeleted = rootMediaBaseDto.IsDeleted;
                    mediaBaseDto.IsHidden = rootMediaBaseDto.IsHidden;
                    mediaBaseDto.InsertionTimeStamp = rootMediaBaseDto.InsertionTimeStamp;
                    _sidexisRepository.Insert(mediaBaseDto);

                    msgs = string.Format("Hidden media added: Key {0} - Category {1} - Guid: {2} - Name: {3} - Parent: {4}",
                        mediaBaseDto.Key,
                        mediaBaseDto.Descriptor.Category,
                        mediaBaseDto.Guid,
                        mediaBaseDto.Name,
                        mediaBaseDto.Parent);

                    // The flags follow the file type set by GetVolumeDto or ExtractVolumeData:
                    // "XG.Volume" marks the overview, and any "XG.Volume." prefix marks a detail
                    // volume.
                    if(mediaBaseDto.Descriptor.Category == MediaCategory.Volume) {
                        if (mediaBaseDto.FileType == "XG.Volume") {
                            outerResult.Result.VolumeFound = true;
                        }
                        if (mediaBaseDto.FileType.Contains("XG.Volume.")) {
                            outerResult.Result.DetailVolumeFound = true;
                        }
                        // This test sits inside the Xray3D branch, so it never holds there and
                        // FacescanFound is never set.
                        if (mediaBaseDto.Descriptor.Category == MediaCategory.Mesh) {
                            outerResult.Result.FacescanFound = true;
                        }
                    }

                    if (!InMigrationMode) {
                        _logger.Info(msgs);
                    }
                    outerResult.AppendInfo(msgs);
                }

                if (hiddenMediaBaseDtos.Count > 0) {
                    msgs = "Updating done...";
                    outerResult.AppendInfo(msgs);
                    if (!InMigrationMode) {
                        _logger.Info(msgs);
                    }
                }
                //additional handling
                var foundSurfaceDto = hiddenMediaBaseDtos.FirstOrDefault(x => x.Descriptor.LogicalName.Equals("FS.Scan"));
                // Only the first inserted FS.Scan is rearranged. A fresh innerResult is used so
                // that the rearrangement's messages are copied into outerResult on their own.
                if (foundSurfaceDto != null) {
                    innerResult = new Response<bool>() { Succeeded = true, Result = true};
                    RearrangeFsProjections(foundSurfaceDto, innerResult);
                    outerResult.CopyFrom(innerResult);
                    outerResult.Result.BoolResult = innerResult.Result;
                }
                //volume
                if (hiddenMediaBaseDtos.Any(x => x.FileType == "XG.Volume")) {
                    var volumeDto = hiddenMediaBaseDtos.FirstOrDefault(x => x.FileType == "XG.Volume");
                    if (volumeDto != null) {
                        innerResult = new Response<bool>() { Succeeded = true, Result = true };
                        Rearrange3DProjections(volumeDto, innerResult);
                        outerResult.CopyFrom(innerResult);
                        outerResult.Result.BoolResult = innerResult.Result;
                    }
                }
            }
            return outerResult;
        }

        /// <summary>
        /// Returns true when any Properties.xml in the media's data folder tree carries the
        /// NGTypeID that the file-list overload compares against. Only RasterImage media are
        /// checked, and an empty data path returns false.
        /// </summary>
        public bool Contains2DRawComposite(MediaBaseDto mediaBaseDto) {
            if (mediaBaseDto == null || !mediaBaseDto.Descriptor.Category.Equals(MediaCategory.RasterImage)) {
                return false;
            }
            var scanDirectoryWithoutExtension = GetDirectoryWithoutExtension(GetAbsoluteMediaFolderPath(mediaBaseDto));
            if (string.IsNullOrEmpty(scanDirectoryWithoutExtension)) {
                return false;
            }

            var dataStreamsRootDir = new DirectoryInfo(scanDirectoryWithoutExtension);
            return Contains2DRawComposite(dataStreamsRootDir);
        }

        /// <summary>
        /// Inserts a new XRay2D.Scan node above a raster image whose data folder holds that
        /// composite. The image then becomes the node's child, and its RootNode moves to the new
        /// scan. The new node copies patient, order, regions and the outsourcing, visibility and
        /// deletion state from the image.
        /// </summary>
        public void GenerateMissing2DNodes(MediaBaseDto mediaBaseDto) {
            if (Contains2DRawComposite(mediaBaseDto)) {
                // For example, an image path "a\b.tif" gives the scan the relative FilePath "a\b".
                // A path without a folder part, such as "b.tif", gives an empty string.
                var scanDto = new MediaBaseDto {
                    Guid = Guid.NewGuid(),
                    PatientKey = mediaBaseDto.PatientKey,
                    Name = string.Format("2D Raw Scan {0}", mediaBaseDto.CreationTimeStamp.ToShortTimeString()),
                    CreationTimeStamp = mediaBaseDto.CreationTimeStamp,
                    PreviewFilePath = string.Empty,
                    OrderId = mediaBaseDto.OrderId,
                    Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("XRay2D.Scan")),
                    FilePath = GetDirectoryWithoutExtension(mediaBaseDto.FilePath),
                    AnatomicRegions = mediaBaseDto.AnatomicRegions,
                    IsInitial = true,
                    OutsourcedDate = mediaBaseDto.OutsourcedDate,
                    OutsourcedFile = mediaBaseDto.OutsourcedFile,
                    OutsourcedLocation = mediaBaseDto.OutsourcedLocation,
                    OutsourcingType = mediaBaseDto.OutsourcingType,
                    OutsourcingVolume = mediaBaseDto.OutsourcingVolume,
                    InsourcedDate = mediaBaseDto.InsourcedDate,
                    IsDeleted = mediaBaseDto.IsDeleted,
                    IsHidden = mediaBaseDto.IsHidden,
                    InsertionTimeStamp = mediaBaseDto.InsertionTimeStamp,
                    DeletionDate = mediaBaseDto.DeletionDate
                };
                // An object initializer cannot read the GUID it is assigning, so RootNode is set
                // afterwards. This makes the new scan its own root.
                scanDto.RootNode = scanDto.Guid;

                _sidexisRepository.Insert(scanDto);

                mediaBaseDto.Parent = scanDto.Guid;
                mediaBaseDto.RootNode = scanDto.Guid;
                _sidexisRepository.Update(mediaBaseDto);
            }
        }

        /// <summary>
        /// Deletes XRay3D.Scan children that have no children of their own. In the facescan-only
        /// case it first moves their findings to the FS.Surface and their file path to the FS.Scan.
        /// In the hybrid case it moves findings and 2D children onto the XRay3D.Volume. The parent
        /// is deleted when no children remain.
        /// </summary>
        public Response<bool> CleanupScanNodes(MediaBaseDto parent) {
            var result = new Response<bool> {Succeeded = true, Result = true};

            // Only direct children of parent are read, and they come from the database rather than
            // from any in-memory tree.
            var allChildsQueryList = new AndQueryList();
            allChildsQueryList.AddQueryEntry("Parent", parent.Guid);
            var allChildMediaBaseDtos = _sidexisRepository.Search<MediaBaseDto>(allChildsQueryList, 0, 0);

            if (allChildMediaBaseDtos.IsNotNullOrEmpty()) {
                // For example, a parent has the children XRay3D.Scan S, which has no children, and
                // FS.Scan F. S's findings move to the FS.Surface under S's root, F takes S's file
                // path, and S is deleted. F remains, so the parent survives.
                var xray3DBaseDtos = allChildMediaBaseDtos.Where(child => child.Descriptor.LogicalName.Equals("XRay3D.Scan")).ToList();
                //fs-only-workflow create single xray3dscan-node
                if (xray3DBaseDtos.IsNotNullOrEmpty()) {
                    // Several XRay3D.Scan children only cause a warning, and each of them is still
                    // processed by the loop below.
                    if(xray3DBaseDtos.Count > 1) {
                        var msg = string.Format("Patient: {0} - More than one XRay3D.Scan Node on ParentNode {1} found", parent.PatientKey, parent.Key);
                        if (!InMigrationMode) {
                            _logger.Warn(msg);
                        }
                        result.AppendWarning(msg);
                    }

                    foreach (var xray3DScanDtoIt in xray3DBaseDtos) {
                        var xray3DScanDto = xray3DScanDtoIt;
                        var checksubQueryList = new AndQueryList();
                        checksubQueryList.AddQueryEntry("Parent", xray3DScanDto.Guid);
                        // A second query per XRay3D.Scan chooses the branch: without children the
                        // node is deleted, and otherwise the hybrid move below runs.
                        var subChildsResult = _sidexisRepository.Search<MediaBaseDto>(checksubQueryList, 0, 0);
                        if (subChildsResult.Count == 0) {
                            var msg = string.Format("Patient: {0} - Removing unused 3D-Scan node Id: {1} - ParentGuid {2}", xray3DScanDto.PatientKey, xray3DScanDto.Key,
                                                    xray3DScanDto.Parent);
                            if (!InMigrationMode) {
                                _logger.Info(msg);
                            }
                            result.AppendInfo(msg);

                            // SingleOrDefault throws if the parent has more than one FS.Scan
                            // child.
                            var scanDto = allChildMediaBaseDtos.SingleOrDefault(child => child.Descriptor.LogicalName.Equals("FS.Scan"));
                            if (scanDto != null) {
                                var findingDtos = GetFindings(xray3DScanDto);
                                if (findingDtos != null && findingDtos.Count > 0) {
                                    var allQueryList = new AndQueryList();
                                    allQueryList.AddQueryEntry("RootNode", xray3DScanDto.RootNode);
                                    // The FS.Surface is looked up among all media sharing the
                                    // XRay3D.Scan's RootNode, not only among the parent's
                                    // children.
                                    var singleOrDefaultDto = _sidexisRepository.Search<MediaBaseDto>(allQueryList, 0, 0).SingleOrDefault(x => x.Descriptor.LogicalName.Equals("FS.Surface"));
                                    if (singleOrDefaultDto != null) {
                                        foreach (var findingDto in findingDtos) {
                                            findingDto.AssociatedMediaId = singleOrDefaultDto.Key;
                                            _sidexisRepository.Update(findingDto);
                                            var msg2 = string.Format("Patient: {0} - Xray3d.Scan {1} node has findings. Attach finding: {2} to facescan: {3}",
                                                singleOrDefaultDto.PatientKey, xray3DScanDto.Key, findingDto.Key, singleOrDefaultDto.Key);
                                            if (!InMigrationMode) {
                                                _logger.Info(msg2);
                                            }
                                            result.AppendInfo(msg2);
                                        }
                                    }
                                }

                                // The FS.Scan takes over the path stored on the XRay3D.Scan row,
                                // so that the path survives the row's deletion.
                                scanDto.FilePath = xray3DScanDto.FilePath;
                                _sidexisRepository.Save(scanDto);
                                msg = string.Format("Patient: {0} - Facescan only: Switching filepath {1} of not used Xray3d.Scan node to FS.ScanNode {2}.", xray3DScanDto.PatientKey, xray3DScanDto.FilePath, scanDto.Key);
                                if (!InMigrationMode) {
                                    _logger.Info(msg);
                                }
                                result.AppendInfo(msg);
                            }

                            _sidexisRepository.Delete(xray3DScanDto);
                            // Removed from the list so that the empty-children check below can
                            // delete the parent.
                            allChildMediaBaseDtos.Remove(xray3DScanDto);
                            continue;
                        }
                        //hybrid-workflow, createfacescan - children already exist, just move them
                        var hybridScanDto = subChildsResult.FirstOrDefault(child => child.Descriptor.LogicalName.Equals("XRay3D.Volume"));
                        if (hybridScanDto != null) {
                            var findingDtos = GetFindings(xray3DScanDto);
                            if (findingDtos != null && findingDtos.Count > 0) {
                                foreach (var findingDto in findingDtos) {
                                    findingDto.AssociatedMediaId = hybridScanDto.Key;
                                    _sidexisRepository.Update(findingDto);
                                    var msg = string.Format("Patient: {0} - Xray3d.Scan {1} node has findings. Attach finding: {2} to volume: {3}",
                                        hybridScanDto.PatientKey, xray3DScanDto.Key, findingDto.Key, hybridScanDto.Key);
                                    if (!InMigrationMode) {
                                        _logger.Info(msg);
                                    }
                                    result.AppendInfo(msg);
                                }
                            }

                            // The Parent test repeats the query condition. ToList takes a snapshot
                            // of the matches before the loop changes their Parent.
                            foreach (var child in subChildsResult.Where(x => x.Descriptor.Category.Equals(MediaCategory.RasterImage) && x.Parent == xray3DScanDto.Guid).ToList()) {
                                child.Parent = hybridScanDto.Guid;
                                _sidexisRepository.Save(child);
                            }
                        }
                    }
                }
            }

            // The parent is deleted when it had no children at all, or when every child was an
            // empty XRay3D.Scan and was removed above.
            if (!allChildMediaBaseDtos.Any()) {
                var msg = string.Format("Patient: {0} - Scan: {1} has no children and was removed.", parent.PatientKey, parent.Key);
                if (!InMigrationMode) {
                    _logger.Warn(msg);
                }
                result.AppendWarning(msg);
                _sidexisRepository.Delete(parent);
            }
            return result;
        }

        #region private methods used in FindHiddenData

        /// <summary>
        /// Walks the tree depth-first and takes at most one entry from each folder's
        /// Properties.xml. Recursion goes on only where the file listing succeeded, so an
        /// access-denied folder stops the descent below it.
        /// </summary>
        private IList<MediaBaseDto> DetectHiddenElements(DirectoryInfo root, Guid rootGuid, Response<bool> result) {
            // Returns entries from this folder before those of its subfolders, so the
            // FirstOrDefault picks in FindHiddenData favour the shallowest match. rootGuid is
            // passed down unchanged to every level.
            FileInfo[] volumeFiles = null;
            IList<MediaBaseDto> outerMediaBaseDtos = new List<MediaBaseDto>();
            try {
                volumeFiles = root.GetFiles(PROPERTIES_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e) {
                var msg = string.Format("Could not detect hidden elements. Check file permissions. Error: {0}", e.Message);
                if (!InMigrationMode) {
                    _logger.Warn(msg);
                }
                result.AppendWarning(msg);
            }
            catch (DirectoryNotFoundException) {
                // A data folder that is missing on disk yields an empty list, so a media without a
                // data folder has no hidden elements.
                return outerMediaBaseDtos;
            }
            
            if (volumeFiles != null) {
                var innerMediaBaseDto = ExtractDtoFromPropertiesXmls(volumeFiles, rootGuid, result);
                if (innerMediaBaseDto != null)
                    outerMediaBaseDtos.Add(innerMediaBaseDto);

                // Subfolders are visited in GetDirectories order, and each recursion level appends
                // its results after those of its own folder.
                foreach (var directoryInfo in root.GetDirectories()) {
                    outerMediaBaseDtos.AddRange(DetectHiddenElements(directoryInfo, rootGuid, result));
                }
            }
            return outerMediaBaseDtos;
        }

        /// <summary>
        /// Takes the GUID from the first desc.xml FOLDERDESC whose PMName matches the media type,
        /// searching depth-first. A GUID already in the DB is kept only when keepXgGuid is set.
        /// Otherwise the current GUID stays, and the search still stops at this file. Returns
        /// Guid.Empty if no match is found.
        /// </summary>
        private Guid SetXgMediaGuidFromXml(DirectoryInfo root, MediaBaseDto mediaBaseDto, int? volumeIndex = null, bool keepXgGuid = false, Response<bool> result = null) {
            // A null result is replaced by a local one. Callers that pass none, such as
            // GetFacescanDto, therefore discard these messages.
            if (result == null)
                result = new Response<bool> {Succeeded = true, Result = true};
            FileInfo[] fileInfos = null;
            try {
                // Only the desc.xml of this folder is read here. Subfolders are reached by the
                // recursion at the end of the method.
                fileInfos = root.GetFiles(DESCRIPTION_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e) {
                if (!InMigrationMode) {
                    _logger.Error(e.Message);
                }
                result.AppendError(e);
            }

            // For an unreadable folder fileInfos stays null, and Guid.Empty is returned without
            // descending any further.
            var mediaGuid = Guid.Empty;
            if (fileInfos != null) {
                // For example, a RasterImage projection uses "RasterImage" and matches any PMName
                // containing it. The FS.Mesh and FS.Surface descriptors are mapped to the
                // fragments "FaceMesh" and "FS.Reco" instead.
                var mediaType = mediaBaseDto.Descriptor.Category.ToString();
                if (mediaBaseDto.Descriptor.LogicalName.Equals("FS.Mesh")) {
                    mediaType = "FaceMesh";
                }
                if (mediaBaseDto.Descriptor.LogicalName.Equals("FS.Surface")) {
                    mediaType = "FS.Reco";
                }

                foreach (var fileInfo in fileInfos) {
                    var innerXDocument = XDocument.Load(fileInfo.FullName);
                    if (innerXDocument.Root != null) {
                        // XDocument.Elements returns only the root element, so these checks
                        // require FOLDERDESC to be the document's root element and to carry a
                        // PMName.
                        if(innerXDocument.Elements("FOLDERDESC").Attributes("PMName").Select(el => el.Value).Any()) {
                            string idValue = null;
                            if (innerXDocument.Elements("FOLDERDESC").Select((node) => node.Attribute("PMName").Value).FirstOrDefault() != null) {
                                // A matching FOLDERDESC without an id attribute makes .Value
                                // throw. The catch turns this into a warning and leaves idValue
                                // null, so the file does not end the search.
                                try {
                                    if (mediaBaseDto.Descriptor.LogicalName == "FS.Scan") {
                                        idValue = innerXDocument.Elements("FOLDERDESC").Where((node) => node.Attribute("PMName").Value == "FS.Scan").Select((node) => node.Attribute("id").Value).FirstOrDefault();
                                    }
                                    else if(mediaBaseDto.Descriptor.LogicalName == "XRay3D.Scan") {
                                        idValue = innerXDocument.Elements("FOLDERDESC").Where((node) => node.Attribute("PMName").Value == "Scan").Select((node) => node.Attribute("id").Value).FirstOrDefault();
                                    }
                                    else if (mediaBaseDto.Descriptor.Category == MediaCategory.Volume) {
                                        // Volumes are matched by a zero-padded index. For example,
                                        // index 2 gives "Volume_002". A null index gives
                                        // "Volume_", which matches no name of that form.
                                        var volumePMName = string.Format("Volume_{0:D3}", volumeIndex);
                                        idValue = innerXDocument.Elements("FOLDERDESC").Where((node) => node.Attribute("PMName").Value == volumePMName).Select((node) => node.Attribute("id").Value).
                                            FirstOrDefault();
                                    }
                                    else {
                                        idValue = innerXDocument.Elements("FOLDERDESC").Where((node) => node.Attribute("PMName").Value.Contains(mediaType)).
                                            Select((node) => node.Attribute("id").Value).FirstOrDefault();                                        
                                    }
                                }
                                catch (Exception) {
                                    var msg = string.Format("Couldn't find ID attribute in desc.xml ({0}). Using new guid.)", fileInfo.FullName);
                                    if (!InMigrationMode) {
                                        _logger.Warn(msg);
                                    }
                                    result.AppendWarning(msg);
                                }
                                Guid guid;
                                // For example, the id "not-a-guid" fails TryParse, and the search
                                // goes on with the next file and then with the subfolders. An id
                                // that parses always ends the search here.
                                if (idValue != null && Guid.TryParse(idValue, out guid)) {
                                    if (!IsMediaGuidInUse(guid)) {
                                        mediaBaseDto.Guid = guid;
                                    }
                                    else {
                                        if (keepXgGuid) {
                                            mediaBaseDto.Guid = guid;
                                        }
                                        else {
                                            var msg = string.Format("Patient {0} - Media: {1} - GUID is already in use: {2}. Using new guid: {3}.", mediaBaseDto.PatientKey, mediaBaseDto.Key, guid, mediaBaseDto.Guid);
                                            if (!InMigrationMode) {
                                                _logger.Warn(msg);
                                            }
                                            result.AppendWarning(msg);
                                        }
                                    }
                                    // Callers such as EmendVolumeScanTreeGuids see a non-empty
                                    // GUID here even when the file's GUID was rejected, so they go
                                    // on as if a GUID had been found.
                                    return mediaBaseDto.Guid;
                                }
                            }
                        }
                    }
                }
                // Subfolders are searched only after every desc.xml in this folder. The first
                // non-empty result ends the walk.
                foreach (var directoryInfo in root.GetDirectories()) {
                    mediaGuid = SetXgMediaGuidFromXml(directoryInfo, mediaBaseDto, volumeIndex, keepXgGuid, result);
                    if (!mediaGuid.Equals(Guid.Empty)) {
                        return mediaGuid;
                    }
                }
            }
            return mediaGuid;
        }

        /// <summary>
        /// Facescan types are tried before volumes for the same file. A file that is neither yields
        /// null.
        /// </summary>
        private MediaBaseDto ExtractDtoFromPropertiesXmls(IEnumerable<FileInfo> files, Guid rootGuid, Response<bool> result) {
            foreach (FileInfo fileInfo in files) {
                var mediaBaseDto = GetFacescanDto(rootGuid, fileInfo, result);
                if (mediaBaseDto != null) {
                    return mediaBaseDto;
                }
                // Only the first file is examined. The return runs in the first iteration whether
                // or not a volume is found.
                return GetVolumeDto(rootGuid, fileInfo, result);
            }
            return null;
        }

        /// <summary>
        /// Builds a volume media from a Properties.xml when its properties mark it as a volume.
        /// Name, GUID and creation time come from the desc.xml beside it and from Properties.xml
        /// files in its direct subfolders.
        /// </summary>
        private MediaBaseDto GetVolumeDto(Guid rootGuid, FileInfo fi, Response<bool> result) {
            var innerXDocument = XDocument.Load(fi.FullName);
            if (innerXDocument.Root == null)
                return null;

            // Each lookup takes the first PROPERTY with the given name anywhere under the
            // PROPERTIES elements.
            var volumeNgTypeId = innerXDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where((node) => node.Attribute("name").Value.Equals("NGVolumeType")).Select((node) => node.Attribute("value").Value).FirstOrDefault();
            var seriesId = innerXDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where((node) => node.Attribute("name").Value.Equals("NGSeriesID")).Select((node) => node.Attribute("value").Value).FirstOrDefault();
            var ngTypeId = innerXDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where((node) => node.Attribute("name").Value.Equals("NGTypeID")).Select((node) => node.Attribute("value").Value).FirstOrDefault();
            // A volume needs both NGVolumeType and NGSeriesID, or the NGTypeID listed here. Old
            // volumes of that type come without a series id.
            if ((volumeNgTypeId == null || seriesId == null)
                && (ngTypeId == null || ngTypeId != "{C45CDEF0-48FE-4516-89A7-000000000002}")) {
                    return null;
            }
            // For example, NGVolumeType "Detail" with NGSeriesID "4" gives "XG.Volume.4", and
            // "Detail" without a series id gives "XG.Volume.1". Any other volume type gives
            // "XG.Volume". ExtractVolumeData may still refine old volumes from their PMName.
            var isOldVolume = seriesId == null;
            var volumeName = volumeNgTypeId == "Detail" ? string.Format("XG.Volume.{0}", (isOldVolume ? "1" : seriesId)) : "XG.Volume";

            // The fresh GUID is a fallback. ExtractVolumeData replaces it with the desc.xml id
            // when that id parses to a non-empty GUID.
            var mediaBaseDto = new MediaBaseDto {
                                                    Guid = Guid.NewGuid(),
                                                    RootNode = rootGuid,
                                                    FileType = volumeName
                                                };

            // A desc.xml is required in the same folder, because ExtractVolumeData loads it
            // without checking that it exists.
            if (fi.DirectoryName != null) {
                if (!ExtractVolumeData(fi.DirectoryName, mediaBaseDto, isOldVolume))
                    return null;
            }

            // The descriptor is set only after ExtractVolumeData, which does not read it.
            mediaBaseDto.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("XRay3D.Volume"));
            if (fi.Directory != null) {
                // Properties.xml files in the subfolders can override the creation time and the
                // name. When several carry values, the last one read wins.
                ExtractAdditionalVolumeData(fi, mediaBaseDto);
            }
            var msgs = string.Format("Volume detected. Volume name: {0}, GUID: {1}", mediaBaseDto.Name, mediaBaseDto.Guid);
            if (!InMigrationMode) {
                _logger.Info(msgs);
            }
            result.AppendInfo(msgs);
            return mediaBaseDto;
        }

        /// <summary>
        /// Reads the name, GUID and creation time from the attributes of desc.xml's root element.
        /// For old volumes it also derives the detail file type from the PMName.
        /// </summary>
        private bool ExtractVolumeData(string path, MediaBaseDto volumeDto, bool isOldVolume)
        {

            var readDocument = XDocument.Load(Path.Combine(path, DESCRIPTION_XML_FILENAME));
            if (readDocument.Root == null) 
                return false;

            // Only attributes of the root element are read. Attributes other than PMName, id and
            // lastmodify are ignored.
            foreach (var xattribute in readDocument.Root.Attributes()) {
                switch (xattribute.Name.LocalName) {
                    case "PMName":
                        volumeDto.Name = xattribute.Value;
                        int volumeIndex;
                        // For old volumes the series number is read from the PMName after the
                        // 7-character "Volume_" prefix. For example, "Volume_003" gives
                        // XG.Volume.3. Index 0 keeps the overview type.
                        if (isOldVolume && int.TryParse(xattribute.Value.Substring(7), out volumeIndex) && volumeIndex > 0) {
                            volumeDto.FileType = string.Format("XG.Volume.{0}", volumeIndex);
                        }
                        continue;
                    case "id":
                        Guid id;
                        // A missing or unparsable id leaves Guid.Empty from TryParse, and the GUID
                        // created in GetVolumeDto is kept.
                        Guid.TryParse(xattribute.Value, out id);
                        if (id.Equals(Guid.Empty)) 
                            continue;
                        volumeDto.Guid = id;
                        continue;
                    case "lastmodify":
                        var date = xattribute.Value;
                        DateTime creationTimeStamp;
                        // lastmodify is parsed with the current culture, unlike the exact
                        // invariant format used for TimeStamp in ExtractAdditionalVolumeData.
                        if (date.IsNotNullOrEmpty() && DateTime.TryParse(date, out creationTimeStamp)) {
                            volumeDto.CreationTimeStamp = creationTimeStamp;
                        }
                        continue;
                }
            }
            // Returns false only when the loaded document has no root element. In that case
            // GetVolumeDto drops the volume.
            return true;
        }

        /// <summary>
        /// Looks one level down from the volume folder for Properties.xml files whose
        /// NGDataDescription and NGVolumeName override the creation time and the name.
        /// </summary>
        private void ExtractAdditionalVolumeData(FileInfo fi, MediaBaseDto volumeDto)
        {
            if (fi.Directory != null) {
                // Only direct subfolders of the volume folder are inspected, not deeper levels.
                foreach (var directory in fi.Directory.GetDirectories()) {
                    var folders = directory.GetFiles(PROPERTIES_XML_FILENAME);
                    foreach (var folder in folders) 
                    {
                        var innerDocument = XDocument.Load(folder.FullName);
                        if (innerDocument.Root != null) {
                            var creationDate = innerDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where((node) => node.Attribute("name").Value.Equals("NGDataDescription")).Select((node) => node.Attribute("value").Value).FirstOrDefault();
                            if (creationDate.IsNotNullOrEmpty() && creationDate != null) {
                                //<CreationTime><TimeStamp>199907210947</TimeStamp><OffsetTime>+0200</OffsetTime></CreationTime>
                                const string timeStampBeginKeyString = "<TimeStamp>";
                                var timeStampBeginIndex = creationDate.IndexOf(timeStampBeginKeyString, StringComparison.InvariantCulture);
                                // continue moves on to the next Properties.xml. A description that
                                // lacks either tag therefore also skips the NGVolumeName lookup
                                // for this file.
                                if (timeStampBeginIndex == -1) continue;
                                const string timeStampEndKeyString = "</TimeStamp>";
                                var timeStampEndIndex = creationDate.IndexOf(timeStampEndKeyString, StringComparison.InvariantCulture);
                                if (timeStampEndIndex == -1) continue;

                                // The digits lie between the tags. For example,
                                // "<TimeStamp>199907210947</TimeStamp>" gives 12 characters,
                                // parsed as 1999-07-21 09:47.
                                var timeStampStringLength = timeStampEndIndex - (timeStampBeginIndex + timeStampBeginKeyString.Length);
                                DateTime timeStamp;
                                DateTime.TryParseExact(creationDate.Substring(timeStampBeginIndex + timeStampBeginKeyString.Length, timeStampStringLength), "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStamp);
                                // A failed parse leaves DateTime.MinValue, and that value is
                                // ignored.
                                if(!timeStamp.Equals(DateTime.MinValue)) {
                                    volumeDto.CreationTimeStamp = timeStamp;
                                }
                            }
                            var volumeName = innerDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where((node) => node.Attribute("name").Value.Equals("NGVolumeName")).Select((node) => node.Attribute("value").Value).FirstOrDefault();
                            if (volumeName.IsNotNullOrEmpty()) {
                                volumeDto.Name = volumeName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a Properties.xml into one of four facescan-related media, chosen by its
        /// DescriptorLogicalName property. Each branch reads Name and CreationTimeStamp, sets a
        /// descriptor from the cached list and takes the GUID from desc.xml, keeping a GUID that is
        /// already taken.
        /// </summary>
        private MediaBaseDto GetFacescanDto(Guid rootGuid, FileInfo fi, Response<bool>  result) {
            var innerXDocument = XDocument.Load(fi.FullName);
            if (innerXDocument.Root == null)
                return null;
            
            // Any other DescriptorLogicalName value, or none at all, returns null.
            // ExtractDtoFromPropertiesXmls then tries to read the file as a volume.
            var descriptorLogicalName = innerXDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where((node) => node.Attribute("name").Value.Equals("DescriptorLogicalName")).Select((node) => node.Attribute("value").Value).FirstOrDefault();
            if (descriptorLogicalName != null) {
                // propertyNodes is a lazy query over the loaded document and is enumerated once by
                // the chosen case.
                var propertyNodes = innerXDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Select((node) => node);
                switch (descriptorLogicalName) {
                    case "FS.Scan":
                        var scanInfoMessage = "FS.Scan detected.";
                        if (!InMigrationMode) {
                            _logger.Info(scanInfoMessage);
                        }
                        result.AppendInfo(scanInfoMessage);

                        // FS.Scan entries hang directly under the scanned root. A Parent property
                        // in the file is not read for this type.
                        var mediaBase = new MediaBaseDto {
                            Guid = Guid.NewGuid(), 
                            Parent = rootGuid
                        };
                        foreach (var node in propertyNodes) {
                            var attrName = node.Attribute("name").Value;
                            switch (attrName) {
                                case "Name":
                                    mediaBase.Name = node.Attribute("value").Value;
                                    continue;
                                case "CreationTimeStamp":
                                    DateTime timeStamp2;
                                    if (DateTime.TryParse(node.Attribute("value").Value, out timeStamp2)) {
                                        mediaBase.CreationTimeStamp = timeStamp2;
                                    }
                                    continue;
                            }
                        }
                        
                        mediaBase.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("FS.Scan"));
                        // FilePath stays empty here. CleanupScanNodes may later give the FS.Scan
                        // the path of an empty XRay3D.Scan.
                        mediaBase.FilePath = string.Empty;

                        // keepXgGuid is set so that the file's GUID is kept even when it is
                        // already in the DB. The duplicate check in FindHiddenData decides what
                        // happens next.
                        SetXgMediaGuidFromXml(fi.Directory, mediaBase, keepXgGuid: true);
                        return mediaBase;


                    // An FS.Reco entry becomes an FS.Surface row. Its Parent comes from the file's
                    // Parent property when that parses as a GUID, and stays unset otherwise.
                    case "FS.Reco":
                        var surfaceInfoMessage = "FS.Reco detected.";
                        if (!InMigrationMode) {
                            _logger.Info(surfaceInfoMessage);
                        }
                        result.AppendInfo(surfaceInfoMessage);
                        var mediaBase2 = new MediaBaseDto { Guid = Guid.NewGuid() };
                        foreach (var node in propertyNodes) {
                            var attrName = node.Attribute("name").Value;
                            switch (attrName) {
                                case "Name":
                                    mediaBase2.Name = node.Attribute("value").Value;
                                    continue;
                                case "CreationTimeStamp":
                                    DateTime timeStamp2;
                                    if (!DateTime.TryParse(node.Attribute("value").Value, out timeStamp2)) {
                                        continue;
                                    }
                                    mediaBase2.CreationTimeStamp = timeStamp2;
                                    continue;
                                case "Parent":
                                    Guid parentGuid;
                                    if (Guid.TryParse(node.Attribute("value").Value, out parentGuid)) {
                                        mediaBase2.Parent = parentGuid;
                                    }
                                    continue;
                            }
                        }

                        mediaBase2.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("FS.Surface"));
                        mediaBase2.FilePath = string.Empty;
                        mediaBase2.FileType = string.Empty;

                        SetXgMediaGuidFromXml(fi.Directory, mediaBase2, keepXgGuid: true);

                        surfaceInfoMessage = string.Format("FS.Reco Guid: {0} - Name: {1} added. Parent: {2}", mediaBase2.Guid, mediaBase2.Name, mediaBase2.Parent);
                        if (!InMigrationMode) {
                            _logger.Info(surfaceInfoMessage);
                        }
                        result.AppendInfo(surfaceInfoMessage);
                        return mediaBase2;



                    // An FS.Surface entry becomes an FS.Mesh row with the OBJ.Mesh file type, and
                    // its blob file supplies the FilePath.
                    case "FS.Surface":
                        var projectionInfoMessage = "FS.Surface detected.";
                        if (!InMigrationMode) {
                            _logger.Info(projectionInfoMessage);
                        }
                        result.AppendInfo(projectionInfoMessage);
                        var mediaBase3 = new MediaBaseDto { Guid = Guid.NewGuid() };
                        foreach (var node in propertyNodes) {
                            var attrName = node.Attribute("name").Value;
                            switch (attrName) {
                                case "Name":
                                    mediaBase3.Name = node.Attribute("value").Value;
                                    continue;
                                case "CreationTimeStamp":
                                    DateTime timeStamp2;
                                    if (!DateTime.TryParse(node.Attribute("value").Value, out timeStamp2)) {
                                        continue;
                                    }
                                    mediaBase3.CreationTimeStamp = timeStamp2;
                                    continue;
                                case "Parent":
                                    Guid parentGuid;
                                    if (Guid.TryParse(node.Attribute("value").Value, out parentGuid)) {
                                        mediaBase3.Parent = parentGuid;
                                    }
                                    continue;
                            }
                        }

                        mediaBase3.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("FS.Mesh"));
                        // With the FS.Mesh descriptor, the GUID search looks for a PMName that
                        // contains "FaceMesh".
                        SetXgMediaGuidFromXml(fi.Directory, mediaBase3, keepXgGuid: true);
                        // The GUID is assigned before the blob lookup. The file path is relative
                        // to the pdata root.
                        mediaBase3.FilePath = LocateFaceScanBlobs(fi.Directory);
                        mediaBase3.FileType = "OBJ.Mesh";

                        projectionInfoMessage = string.Format("FS.Surface Guid: {0} - Name: {1} added. Parent: {2}", mediaBase3.Guid, mediaBase3.Name, mediaBase3.Parent);
                        if (!InMigrationMode) {
                            _logger.Info(projectionInfoMessage);
                        }
                        result.AppendInfo(projectionInfoMessage);
                        return mediaBase3;

                    
                        
                    // An FS.TextureSequence keeps its own descriptor name. It is searched in
                    // desc.xml by its category name, because its LogicalName has no special
                    // mapping there.
                    case "FS.TextureSequence":
                        var textureInfoMessage = "FS.TextureSequence detected.";
                        if (!InMigrationMode) {
                            _logger.Info(textureInfoMessage);
                        }
                        result.AppendInfo(textureInfoMessage);
                        var mediaBase4 = new MediaBaseDto {Guid = Guid.NewGuid()};
                        foreach (var node in propertyNodes) {
                            var attrName = node.Attribute("name").Value;
                            switch (attrName) {
                                case "Name":
                                    mediaBase4.Name = node.Attribute("value").Value;
                                    continue;
                                case "CreationTimeStamp":
                                    DateTime timeStamp2;
                                    if (!DateTime.TryParse(node.Attribute("value").Value, out timeStamp2)) {
                                        continue;
                                    }
                                    mediaBase4.CreationTimeStamp = timeStamp2;
                                    continue;
                                case "Parent":
                                    Guid parentGuid;
                                    if (Guid.TryParse(node.Attribute("value").Value, out parentGuid)) {
                                        mediaBase4.Parent = parentGuid;
                                    }
                                    continue;
                            }
                        }
                        mediaBase4.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("FS.TextureSequence"));
                        
                        SetXgMediaGuidFromXml(fi.Directory, mediaBase4, keepXgGuid: true);
                        // When no blob is found, an empty string is stored as the path.
                        mediaBase4.FilePath = LocateFaceScanBlobs(fi.Directory);
                        mediaBase4.FileType = "XG.Texture";

                        textureInfoMessage = string.Format("FS.TextureSequence Guid: {0} - Name: {1} added. Parent: {2}", mediaBase4.Guid, mediaBase4.Name, mediaBase4.Parent);
                        if (!InMigrationMode) {
                            _logger.Info(textureInfoMessage);
                        }
                        result.AppendInfo(textureInfoMessage);
                        return mediaBase4;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the folder tree depth-first and stops at the first match. An access error is
        /// logged even in migration mode and skips that folder's whole subtree.
        /// </summary>
        private bool Contains2DRawComposite(DirectoryInfo root) {
            FileInfo[] files = null;
            try {
                files = root.GetFiles(PROPERTIES_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e) {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException) {
                return false;
            }
            if (files != null) {
                if (Contains2DRawComposite(files))
                    return true;

                // Any short-circuits, so subfolders after the first match are not visited.
                return root.GetDirectories().Any(Contains2DRawComposite);
            }
            return false;
        }

        /// <summary>
        /// Each file passed is loaded and checked until one carries the compared NGTypeID value. A
        /// file without a root element is skipped.
        /// </summary>
        private bool Contains2DRawComposite(IEnumerable<FileInfo> files) {
            foreach (FileInfo fi in files) {
                var innerXDocument = XDocument.Load(fi.FullName);
                if (innerXDocument.Root != null) {
                    var ngTypeId = innerXDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where(node => node.Attribute("name").Value.Equals("NGTypeID")).Select(node => node.Attribute("value").Value).FirstOrDefault();
                    if (ngTypeId == "{99513B1B-565A-45D4-9F9A-BCD2A6E2DB58}") { 
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the face-scan blob file for a Properties.xml folder and returns its path relative
        /// to the pdata root, or empty when it is not found.
        /// </summary>
        private string LocateFaceScanBlobs(DirectoryInfo root) {
            FileInfo[] descriptionxmls = null;
            try {
                // Unlike the other scanners this method does not recurse. It reads only this
                // folder's desc.xml and one named component subfolder.
                descriptionxmls = root.GetFiles(DESCRIPTION_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e) {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException e) {
                _logger.Error(e.Message);
            }
            if (descriptionxmls != null) {
                foreach (var xml in descriptionxmls) {
                    var innerXDocument = XDocument.Load(xml.FullName);
                    if (innerXDocument.Root != null) {
                        // COMPONENT elements directly under the root carry the subfolder name in
                        // their path attribute. Only the first is used, even when more exist.
                        var listOfPathAttributes = innerXDocument.Root.Elements("COMPONENT").Attributes("path").Select(el => el.Value).ToList();
                        if (listOfPathAttributes.Any()) {
                            if (listOfPathAttributes.Count() > 1) {
                                _logger.Error(string.Format("More than 1 component-path found. File: {0}", xml.FullName));
                            }
                            // A trailing backslash is removed so that the value matches
                            // DirectoryInfo.Name.
                            var attName = listOfPathAttributes.First().EndsWith(@"\")
                                ?  listOfPathAttributes.First().Remove(listOfPathAttributes.First().Length - 1)
                                :  listOfPathAttributes.First();
                            // The names are compared with string.Equals, which is case-sensitive,
                            // so the path attribute must match the folder name's spelling exactly.
                            var desiredDirectory = root.GetDirectories().FirstOrDefault(x => x.Name.Equals(attName));
                            if(desiredDirectory == null) {
                                _logger.Error(string.Format("Component subdirectory not found: {0}", attName));
                                continue;
                            }
                            var descxmls = desiredDirectory.GetFiles(DESCRIPTION_XML_FILENAME);
                            foreach (var descxml in descxmls) {
                                var innerInnerDocument = XDocument.Load(descxml.FullName);
                                if (innerInnerDocument.Root != null) {
                                    // The first BLOB FILENAME under BLOBs in the component's
                                    // desc.xml names the file. Further desc.xml files are read
                                    // only when this one has none.
                                    var filename = innerInnerDocument.Root.Elements("BLOBs").Elements("BLOB").Attributes("FILENAME").Select(el => el.Value).FirstOrDefault();
                                    if (filename != null) {
                                        if (descxml.DirectoryName != null) {
                                            // Assumes the blob folder lies under _pdataPath. The
                                            // result is relative to that root, without a leading
                                            // backslash.
                                            string relativePath = descxml.DirectoryName.Substring(_pdataPath.Length);
                                            if (relativePath.StartsWith(@"\"))
                                                relativePath = relativePath.TrimStart('\\');
                                            // For example, pdata "C:\p" with the blob folder
                                            // "C:\p\x\y" and the file "m.obj" gives "x\y\m.obj".
                                            return relativePath + @"\" + filename;
                                        }
                                        _logger.Error(string.Format("Could not create relative path. No directory name found: {0}", descxml.FullName));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Empty is returned when any step fails to find its element or folder.
            return string.Empty;
        }

        #endregion

        #region private methods used in EmendVolumeScanTreeGuids
        /// <summary>
        /// Findings are linked to media by the media's integer Key, not by GUID, so the GUID
        /// changes made in this class do not detach them.
        /// </summary>
        private IList<FindingDto> GetFindings(MediaBaseDto mediaBaseDto) {
            var findingsQueryList = new AndQueryList();
            findingsQueryList.AddQueryEntry("AssociatedMediaId", mediaBaseDto.Key, QueryOperator.Eq);
            return _sidexisRepository.Search<FindingDto>(findingsQueryList, 0, 0);
        }
        #endregion

        private string GetAbsoluteMediaFolderPath(MediaBaseDto mediaBaseDto) {
            // For example, pdata "C:\p" and the relative path "a\b.tif" give "C:\p\a\b.tif". A
            // root that already ends in a backslash is used as it is.
            var pdataPath = _pdataPath;
            if (!pdataPath.EndsWith(@"\")) {
                pdataPath = _pdataPath + @"\";
            }

            var path = GetMediaBaseFilePath(mediaBaseDto);
            // Returns an empty string when the media has no path, and callers treat empty as "no
            // data folder".
            return path.IsNotNullOrEmpty() ? pdataPath + path : string.Empty;
        }

        /// <summary>
        /// Any exception from GetFilePath is logged regardless of InMigrationMode and turned into
        /// an empty path, which callers read as no data folder.
        /// </summary>
        private string GetMediaBaseFilePath(MediaBaseDto mediaBase) {
            try {
                return mediaBase.GetFilePath();
            }
            catch (Exception e) {
                _logger.Error(string.Format("Could not get filepath of mediabase id: {0} - Exception: {1}", mediaBase.Key, e));
            }
            return string.Empty;
        }

        private IList<MediaBaseDto> GetAllMediaForPatient(int patientId) {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("PatientKey", patientId);
            return _sidexisRepository.Search<MediaBaseDto>(queryList, 0, 0);
        }

        /// <summary>
        /// Collects the tree down to three levels below a "Scan" root (the root itself is not
        /// included), or down to two levels below any other media, which is then included. Deeper
        /// levels are ignored.
        /// </summary>
        private IList<MediaBaseDto> GetMediaTree(MediaBaseDto scanDto, IList<MediaBaseDto> existingDtos) {
            IList<MediaBaseDto> mediaBaseDtos = new List<MediaBaseDto>();
            IList<MediaBaseDto> childrenOfLevel1 = new List<MediaBaseDto>();
            if (scanDto.Descriptor.LogicalName.Equals("Scan")) {
                childrenOfLevel1 = GetChildren(scanDto, existingDtos);
            }
            else {
                childrenOfLevel1.Add(scanDto);
            }
            mediaBaseDtos.AddRange(childrenOfLevel1);
                
            // For example, a Scan root R with the chain A, B, C, D below it gives the result A, B,
            // C. D lies too deep and is left out.
            var childrenOfLevel2 = new List<MediaBaseDto>();
            foreach (var childOfLevel1 in childrenOfLevel1) {
                childrenOfLevel2.AddRange(GetChildren(childOfLevel1, existingDtos));
            }
            mediaBaseDtos.AddRange(childrenOfLevel2);
                
            foreach (var childOfLevel2 in childrenOfLevel2) {
                mediaBaseDtos.AddRange(GetChildren(childOfLevel2, existingDtos));
            }
            return mediaBaseDtos;
        }

        private IList<MediaBaseDto> GetChildren(MediaBaseDto parentMediaBaseDto, IList<MediaBaseDto> existingDtos) {
            // A linear pass over the patient's list for each call. The children come back in list
            // order.
            return existingDtos.Where(mediaBaseDto => mediaBaseDto.Parent.Equals(parentMediaBaseDto.Guid)).ToList();
        }

        /// <summary>
        /// Only the GUID is filtered, so a GUID used by any patient counts as in use.
        /// </summary>
        private bool IsMediaGuidInUse(Guid guid2test) {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("Guid", guid2test);
            return _sidexisRepository.Search<MediaBaseDto>(queryList, 0, 0).Any();
        }

        /// <summary>
        /// Data streams live in a folder named like the image file without its extension. For
        /// example, "C:\p\a\b.tif" gives "C:\p\a\b".
        /// </summary>
        private string GetDirectoryWithoutExtension(string filepath) {
            if (filepath.IsNullOrEmpty())
                return string.Empty;
            // A path without a folder part, such as "b.tif", has an empty directory name and gives
            // an empty string. Callers treat this like a missing path.
            var directoryName = Path.GetDirectoryName(filepath);
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filepath);
            return directoryName.IsNotNullOrEmpty() && fileNameWithoutExtension.IsNotNullOrEmpty() ? Path.Combine(directoryName, fileNameWithoutExtension) : string.Empty;
        }

        private bool CheckIfCompositeIdIsVolume(string ngCompositeId, string rootPath) {
            var rootDirectory = new DirectoryInfo(rootPath);

            try {
                FileInfo[] files = rootDirectory.GetFiles(PROPERTIES_XML_FILENAME, SearchOption.AllDirectories);
                if (!files.Any())
                    return false;

                foreach (var fileInfo in files) {
                    var innerDocument = XDocument.Load(fileInfo.FullName);
                    if (innerDocument.Root == null) continue;

                    if (
                        innerDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").
                            Where(
                                node =>
                                node.Attribute("name").Value.Equals("NGComponentID") && node.Attribute("value").Value == ngCompositeId).
                            Select(node => node.Attribute("value").Value).
                            FirstOrDefault().IsNotNullOrEmpty()
                        )
                    {
                        var ngTypeId = innerDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").
                            Where(node => node.Attribute("name").Value.Equals("NGTypeID")).
                            Select(node => node.Attribute("value").Value).
                            FirstOrDefault();

                        //VolumeDetailTypeId, VolumeTypeId
                        if (ngTypeId == "{C45CDEF0-48FE-4516-89A7-000000000012}" || ngTypeId == "{C45CDEF0-48FE-4516-89A7-000000000002}")
                            return true;
                    }
                }
            }
            catch (UnauthorizedAccessException e) {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException e) {
                _logger.Error(e.Message);
            }
            return false;
        }

        private string GetNgComponentId(string macroblock) {
            if (string.IsNullOrEmpty(macroblock)) return string.Empty;

            var ngCompositeId = string.Empty;
            // Takes the first "{...}" after the NGComponentID attribute. For example,
            // value="{ABC}" yields "{ABC}" with the braces kept.
            var startIndex = macroblock.IndexOf(@"NGComponentID"" value=""", StringComparison.Ordinal);
            if (startIndex < 0) return ngCompositeId;
            // The brace search starts at the attribute's position, so any text between the
            // attribute name and the first "{" is skipped.
            var startCompositeId = macroblock.IndexOf("{", startIndex, StringComparison.Ordinal);
            // If no "}" follows, endCompositeId is -1 and Substring throws.
            var endCompositeId = macroblock.IndexOf("}", startIndex, StringComparison.Ordinal);
            ngCompositeId = macroblock.Substring(startCompositeId, endCompositeId - startCompositeId + 1);
            return ngCompositeId;
        }

        /// <summary>
        /// Cuts out the first PROPERTIES section, unescapes the XML embedded in it, removes its
        /// declaration and returns the value of the first element whose name attribute is
        /// DescriptorLogicalName.
        /// </summary>
        private string GetDescriptorPropertyFromMacroBlock(string macroblock) {
            if (macroblock == string.Empty) return string.Empty;

            var startString = @"<PROPERTIES>";
            var startIndex = macroblock.IndexOf(startString, StringComparison.Ordinal);
            if (startIndex < 0) return string.Empty;

            var endString = @"</PROPERTIES>";
            var endIndex = macroblock.IndexOf(endString, StringComparison.Ordinal);
            // Assumes "</PROPERTIES>" follows "<PROPERTIES>". If it is missing, endIndex is -1 and
            // Substring throws.
            var properties = macroblock.Substring(startIndex, endIndex - startIndex + endString.Length);
            if (string.IsNullOrEmpty(properties)) return string.Empty;

            // Entities are unescaped first so that GetContainedXml can find "<?xml" and the
            // closing marker as plain characters.
            var containedXml = GetContainedXml(CleanupProperties(properties));
            if (containedXml == string.Empty) return string.Empty;

            try {
                var parsedContainedXml = XDocument.Parse(containedXml);

                var properties2 = parsedContainedXml.Element("PROPERTIES");
                if (null != properties2) {
                    // Descendants covers every nested element. An element without a name attribute
                    // throws inside the try, and the method then returns empty.
                    foreach (var nameValuePair in properties2.Descendants()) {
                        if (nameValuePair.Attribute("name").Value == "DescriptorLogicalName")
                            return nameValuePair.Attribute("value").Value;
                    }
                }
            }
            catch {
                return string.Empty;
            }
                
            return string.Empty;
        }

        /// <summary>
        /// Answers only whether a "&lt;PROPERTIES&gt;" section can be cut out. Its contents are not
        /// parsed here.
        /// </summary>
        private bool MacroBlockContainsProperties(string macroblock) {
            if (macroblock == string.Empty) 
                return false;

            var startString = @"<PROPERTIES>";
            var startIndex = macroblock.IndexOf(startString, StringComparison.Ordinal);
            if (startIndex < 0) 
                return false;

            var endString = @"</PROPERTIES>";
            var endIndex = macroblock.IndexOf(endString, StringComparison.Ordinal);
            var properties = macroblock.Substring(startIndex, endIndex - startIndex + endString.Length);
            return !string.IsNullOrEmpty(properties);
        }

        private string CleanupProperties(string properties) {
            // Undoes only the three entities that the macro block escapes. "&amp;" is left as it
            // is.
            return properties.Replace("&gt;", ">").Replace("&lt;", "<").Replace(@"&quot;", "\"");
        }

        /// <summary>
        /// Works on the unescaped PROPERTIES text and returns it without the embedded declaration,
        /// or empty when either marker is missing.
        /// </summary>
        private string GetContainedXml(string xmlString) {
            var startXmlIndex = xmlString.IndexOf("<?xml", StringComparison.Ordinal);
            var endXmlIndex = xmlString.IndexOf(@">""/", StringComparison.Ordinal);
            if (startXmlIndex < 0 || endXmlIndex < 0) 
                return string.Empty;

            // Cuts from "<?xml" through the ">\"/" marker plus one more character (the +4),
            // leaving the outer PROPERTIES element around the embedded declaration.
            var xmlcontent = xmlString.Remove(startXmlIndex, endXmlIndex - startXmlIndex + 4);
            // An unescaped embedded value that starts with "<" is closed as an empty attribute so
            // that XDocument.Parse accepts the text.
            if (xmlcontent.Contains(@"value=""<"))
                xmlcontent = xmlcontent.Replace(@"value=""<", @"value=""""/><");
    
            return xmlcontent;
        }

        /// <summary>
        /// Reads the macro block that the TIFF trailer points to and returns it as text, or empty
        /// when the file is missing, not little-endian, or has no macro list with the expected
        /// version.
        /// </summary>
        private string GetMacroBlock(string filePath) {
            if (!File.Exists(filePath)) {
                return string.Empty;
            }
            // The whole file is copied into memory, and every structure is read at an offset into
            // that buffer.
            using (Stream stream = File.OpenRead(filePath)) {
                //check whether file has macros
                using (MemoryStream mstream = MigrationTools.LoadIntoMemoryStream(stream)) {
                    var length = (int) mstream.Length;
                    // GetBuffer returns the underlying array, which can be longer than the data.
                    // Every offset is therefore computed from mstream.Length, not from the array
                    // length.
                    var buffer = mstream.GetBuffer();
                    MigrationTools.TiffHeader fileHeader = MigrationTools.PtrToStructure<MigrationTools.TiffHeader>(buffer, 0);
                    var enc = Encoding.UTF8;
                    // Only little-endian ("II") TIFF files are examined. Any other byte order
                    // yields an empty macro block, and DetectXvSpecialType then returns 1.
                    if (enc.GetString(BitConverter.GetBytes(fileHeader.UwByteorder)) == "II") {
                        // The last 4 bytes of the file hold the macro position. A file shorter
                        // than the header and trailer makes these reads fail.
                        MigrationTools.MacroPosition macroPosStruct = MigrationTools.PtrToStructure<MigrationTools.MacroPosition>(buffer, length - 4);
                        // MacroPos has to be smaller than the file length for the head offset to
                        // fall inside the data. Otherwise empty is returned.
                        if (macroPosStruct.MacroPos < length) {
                            // The macro list head lies MacroPos bytes before the end of the
                            // buffer, so its offset is length - MacroPos. For example, length
                            // 10000 and MacroPos 600 put the head at 9400.
                            MigrationTools.MacroHead macroListHead = MigrationTools.PtrToStructure<MigrationTools.MacroHead>(buffer, (int) (length - (int) macroPosStruct.MacroPos));
                            // Only macro lists whose version field reads "SMF100" are accepted.
                            // Other versions return empty.
                            if (macroListHead.SzVersion == "SMF100") {
                                var macroItems = new List<MigrationTools.MacroItem>((int) macroListHead.CuwMakros);
                                // Macro items start 28 bytes after the macro list head and are
                                // read as consecutive 42-byte records, CuwMakros of them.
                                var macroOffset = (int) (length - (int) macroPosStruct.MacroPos + 28);
                                for (var i = 0; i < macroListHead.CuwMakros; i++) {
                                    macroItems.Add(MigrationTools.PtrToStructure<MigrationTools.MacroItem>(buffer, macroOffset));
                                    macroOffset += 42;
                                }

                                //tif parse macro finished
                                var macroBlock = new byte[length - macroPosStruct.MacroPos];
                                Buffer.BlockCopy(buffer, (int) macroPosStruct.MacroPos, macroBlock, 0, (int) (length - macroPosStruct.MacroPos));
                                return Encoding.Default.GetString(macroBlock);
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        private string GetVolumeRootPath(MediaBaseDto mediaBaseDto, int parentKey) {
            var filePath = mediaBaseDto.GetFilePath();

            //if file-Path = "" = (Directory) ,the data begin at (parent_of_this_directory_relative_path +) pdata-path/parent_reference/... 
            if (filePath == string.Empty)
                return filePath;

            var lastSlash = filePath.LastIndexOf('\\');
            var rootPath = filePath.Substring(0, lastSlash + 1);
            return _pdataPath + rootPath + parentKey.ToString("D6");
        }

        /// <summary>
        /// Moves every FS.Projection in the original root tree under the FS.Surface child of the
        /// given FS.Scan.
        /// </summary>
        private void RearrangeFsProjections(MediaBaseDto fsScan, Response<bool> result = null) {
            if (fsScan == null)
                return;

            if (result == null)
                result = new Response<bool>() {Result = true, Succeeded = true};

            var queryList = new AndQueryList();
            queryList.AddQueryEntry("Parent", fsScan.Guid);
            // Children are read from the database, so the FS.Scan has to be inserted already.
            // FindHiddenData inserts it before calling this method.
            var children = _sidexisRepository.Search<MediaBaseDto>(queryList, 0, 0);

            if (children.Count <= 0)
                return;

            // Only the first FS.Surface child is used as the new parent.
            var surface = children.FirstOrDefault(x => x.Descriptor.LogicalName.Equals("FS.Surface"));
            if (surface == null) {
                if (!InMigrationMode) {
                    _logger.Warn("No surface found. Could not rearrange facescan projections.");
                }
                result.AppendWarning("No surface found. Could not rearrange facescan projections.");
                return;
            }

            var queryList3 = new AndQueryList();
            // Facescan projections are looked up by the root node equal to the FS.Scan parent,
            // meaning the whole tree under the original root.
            queryList3.AddQueryEntry("RootNode", fsScan.Parent);
            var projectionDtos = _sidexisRepository.Search<MediaBaseDto>(queryList3, 0, 0).Where(x => x.Descriptor.LogicalName.Equals("FS.Projection")).ToList();

            if (projectionDtos.Count > 0) {
                var msg = "Rearranging facescan projections...";
                if (!InMigrationMode) {
                    _logger.Info(msg);
                }
                result.AppendInfo(msg);
                foreach (var projectionDto in projectionDtos) {
                    projectionDto.Parent = surface.Guid;
                    _sidexisRepository.Save(projectionDto);
                    msg = string.Format("Patient: {0} - attached fs-projection {1} to surface {2}.", surface.PatientKey, projectionDto.Key, surface.Key);
                    if (!InMigrationMode) {
                        _logger.Info(msg);
                    }
                    result.AppendInfo(msg);
                }
                msg = "Rearranging of facescan projections done.";
                if (!InMigrationMode) {
                    _logger.Info(msg);
                }
                result.AppendInfo(msg);
            }
        }

        /// <summary>
        /// Moves the raster-image siblings of an inserted overview volume under the first
        /// XRay3D.Volume that shares its parent.
        /// </summary>
        private void Rearrange3DProjections(MediaBaseDto volume, Response<bool> result = null) {
            if (volume == null)
                return;

            if (result == null)
                result = new Response<bool>() {Result = true, Succeeded = true};

            var queryList = new AndQueryList();
            // Siblings of the volume are searched, so projections that share its parent move under
            // the XRay3D.Volume.
            queryList.AddQueryEntry("Parent", volume.Parent);
            var children = _sidexisRepository.Search<MediaBaseDto>(queryList, 0, 0);

            if (children.Count <= 0)
                return;

            // The volume passed in is not necessarily the one chosen. The first XRay3D.Volume
            // among the siblings receives the projections.
            var volumeRoot = children.FirstOrDefault(x => x.Descriptor.LogicalName.Equals("XRay3D.Volume"));
            if (volumeRoot == null) {
                if (!InMigrationMode) {
                    _logger.Warn("No volume found. Could not rearrange volume projections.");
                }
                result.AppendWarning("No volume found. Could not rearrange volume projections.");
                return;
            }

            // Every RasterImage sibling moves, whatever its descriptor name.
            var projections = children.Where(x => x.Descriptor.Category == MediaCategory.RasterImage).ToList();

            if (projections.Count > 0) {
                var msg = "Rearranging 3D projections...";
                if (!InMigrationMode) {
                    _logger.Info(msg);
                }
                foreach (var projectionDto in projections) {
                    projectionDto.Parent = volumeRoot.Guid;
                    _sidexisRepository.Save(projectionDto);
                    msg = string.Format("Patient: {0} - attached projection {1} to new volume {2}.", volumeRoot.PatientKey, projectionDto.Key, volumeRoot.Key);
                    if (!InMigrationMode)
                    {
                        _logger.Info(msg);
                    }
                    result.AppendInfo(msg);
                }
                msg = "Rearranging of 3D projections done.";
                if (!InMigrationMode)
                {
                    _logger.Info(msg);
                }
                result.AppendInfo(msg);
            }
        }

        private IList<int> GetVolumeSeriesIds(MediaBaseDto xgRootMediaBaseDto) {
            var scanDirectoryWithoutExtension = GetDirectoryWithoutExtension(GetAbsoluteMediaFolderPath(xgRootMediaBaseDto));
            if (string.IsNullOrEmpty(scanDirectoryWithoutExtension)) {
                return new List<int>();
            }
            var dataStreamsRootDir = new DirectoryInfo(scanDirectoryWithoutExtension);
            return FindSeriesId(dataStreamsRootDir);
        }

        /// <summary>
        /// Collects series ids from every Properties.xml in the folder tree and returns them sorted
        /// in ascending order. Duplicate ids are kept.
        /// </summary>
        private List<int> FindSeriesId(DirectoryInfo root) {
            FileInfo[] volumeFiles = null;
            List<int> foundSeriesIds = new List<int>();
            try {
                volumeFiles = root.GetFiles(PROPERTIES_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e) {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException) {
                return foundSeriesIds;
            }
            if (volumeFiles != null) {
                foreach (var fileInfo in volumeFiles) {
                    var seriesId = ExtractVolumeSeriesId(fileInfo);
                    if(seriesId.HasValue) {
                        foundSeriesIds.Add(seriesId.Value);
                    }
                }

                foreach (var directoryInfo in root.GetDirectories()) {
                    foundSeriesIds.AddRange(FindSeriesId(directoryInfo));
                }
            }
            // Each recursion level sorts its own list, and the top level sorts the combined list
            // that EmendVolumeScanTreeGuids indexes into.
            foundSeriesIds.Sort();
            return foundSeriesIds;
        }

        /// <summary>
        /// Collects volume indexes from the desc.xml PMNames in the tree. EmendVolumeScanTreeGuids
        /// only checks whether the list is empty.
        /// </summary>
        private List<int> FindSeriesIdByPmName(DirectoryInfo root) {
            FileInfo[] descriptionFiles = null;
            var foundSeriesIds = new List<int>();
            try {
                descriptionFiles = root.GetFiles(DESCRIPTION_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e) {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException) {
                return foundSeriesIds;
            }
            if (descriptionFiles != null) {
                foreach (var fileInfo in descriptionFiles) {
                    var seriesId = ExtractVolumeSeriesIdByPmName(fileInfo);
                    if (seriesId.HasValue) {
                        foundSeriesIds.Add(seriesId.Value);
                    }
                }

                foreach (var directoryInfo in root.GetDirectories()) {
                    foundSeriesIds.AddRange(FindSeriesIdByPmName(directoryInfo));
                }
            }
            foundSeriesIds.Sort();
            return foundSeriesIds;
        }
        
        /// <summary>
        /// Returns a series id only for a Properties.xml whose NGTypeID equals one of the two
        /// compared values. The catch covers PROPERTY elements without a name or value attribute.
        /// </summary>
        private int? ExtractVolumeSeriesId(FileInfo fileInfo) {
            var innerDocument = XDocument.Load(fileInfo.FullName);
            if (innerDocument.Root == null)
                return null;

            try {
                var ngTypeId = innerDocument.Root.Descendants("PROPERTIES")
                    .Descendants("PROPERTY")
                    .Where((node) => node.Attribute("name").Value.Equals("NGTypeID"))
                    .Select((node) => node.Attribute("value").Value)
                    .FirstOrDefault();

                if (ngTypeId == "{C45CDEF0-48FE-4516-89A7-000000000012}" ||
                    ngTypeId == "{C45CDEF0-48FE-4516-89A7-000000000002}") {
                    var seriesIdString = innerDocument.Root.Descendants("PROPERTIES")
                        .Descendants("PROPERTY")
                        .Where((node) => node.Attribute("name").Value.Equals("NGSeriesID"))
                        .Select((node) => node.Attribute("value").Value)
                        .FirstOrDefault();

                    int seriesId;
                    // Negative series ids are discarded. The caller sorts the ids, so index 0 gets
                    // the lowest id.
                    if (seriesIdString != null && int.TryParse(seriesIdString, out seriesId) && seriesId >= 0) {
                        return seriesId;
                    }
                }
            }
            catch (Exception e) {
                _logger.Error(string.Format("ExtractSeriesId: Could not access attributes. Exception: {0}", e.Message));
                return null;
            }
            return null;
        }

        private int? ExtractVolumeSeriesIdByPmName(FileInfo fileInfo) {
            var innerDocument = XDocument.Load(fileInfo.FullName);
            if (innerDocument.Root == null)
                return null;

            try {
                if (!innerDocument.Elements("FOLDERDESC").Attributes("PMName").Select(el => el.Value).Any()) {
                    return null;
                }
                var pmName = innerDocument.Elements("FOLDERDESC").Select((node) => node.Attribute("PMName").Value).FirstOrDefault();
                // For example, "Volume_012" gives 12, while "Volume_12" gives null because its
                // suffix has only two digits.
                if (pmName != null && pmName.Contains("Volume_")) {
                    var substring = pmName.Substring(7);
                    // Only names with a 3-digit suffix count as volumes. For example, "Volume_001"
                    // gives 1. Other lengths are treated as the volume scan.
                    if (substring.Length != 3) {
                        // is volume scan
                        return null;
                    }
                    int seriesId;
                    if (int.TryParse(substring, out seriesId)) {
                        return seriesId;
                    }
                }
            }
            catch (Exception e) {
                _logger.Error(string.Format("ExtractSeriesIdByPmName: Could not access attributes. Exception: {0}", e.Message));
                return null;
            }
            return null;
        }

        /// <summary>
        /// A media counts as known when a row with the same GUID and patient exists. Volumes must
        /// also match the file type, so an overview and a detail volume that share a GUID are told
        /// apart.
        /// </summary>
        private bool IsMediaKnown(MediaBaseDto media2test) {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("Guid", media2test.Guid);
            queryList.AddQueryEntry("PatientKey", media2test.PatientKey);
            if (media2test.Descriptor.Category == MediaCategory.Volume) {
                queryList.AddQueryEntry("FileType", media2test.FileType);
            }
            return _sidexisRepository.Search<MediaBaseDto>(queryList, 0, 0).Any();
        }

        /// <summary>
        /// Called only after IsMediaKnown returned true, and with the same filters. The result then
        /// depends on whether the match's RootNode equals the root's GUID.
        /// </summary>
        private bool HasFoundMediaDifferentRootNode(MediaBaseDto media2test, MediaBaseDto rootNodeOfMedia2test) {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("Guid", media2test.Guid);
            queryList.AddQueryEntry("PatientKey", media2test.PatientKey);
            if (media2test.Descriptor.Category == MediaCategory.Volume) {
                queryList.AddQueryEntry("FileType", media2test.FileType);
            }
            var searchResult = _sidexisRepository.Search<MediaBaseDto>(queryList, 0, 0);
            if (searchResult.Count == 1) {
                var result = searchResult.First();
                // A media is treated as foreign unless exactly one match exists with the same root
                // node.
                return result != null ? result.RootNode != rootNodeOfMedia2test.Guid : true;
            }
            return true;
        }
        #endregion
    }
}
