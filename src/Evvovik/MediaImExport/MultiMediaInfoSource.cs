/*
 * Builds the list of MediaInfo entries offered for import from a set of found file streams. Each
 * existing file is first read by the single-frame importer, and one ImportDataSource is handed
 * from call to call. Valid results are reduced to one entry per top-level Guid and then split by
 * Identifier. Entries without an Identifier are returned as they are. Each Identifier group tries
 * the other importers on a representative stream, then a finger-force-plate grouping built from
 * the import data, and its members are attached as children of the resulting parent or returned
 * flat when no parent comes out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.Extensions;
using Evvovik.MediaImExport.FileImport;
using Evvovik.MediaImExport.FileImport.DicomDir;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.GenericImExport;

namespace Evvovik.MediaImExport
{
    internal class MultiMediaInfoSource : IMediaInfoSource
    {
        private readonly IList<IDirectoryStreamProvider> _foundStreams;
        private readonly IList<IMediaDirectoryFileImporter> _dicomDirCompatibleCodecs;
        /// <summary>
        /// Held apart from the other importers because it runs on every stream, while the rest are
        /// only tried on one representative per Identifier group.
        /// </summary>
        private readonly IMediaDirectoryFileImporter _dicomSingleFrameFileImporter;

        public MultiMediaInfoSource(IList<IDirectoryStreamProvider> foundStreams,
            IList<IMediaDirectoryFileImporter> dicomDirCompatibleCodecs)
        {
            _foundStreams = foundStreams;
            // Single throws unless the list holds exactly one IDicomSingleFrameFileImporter.
            _dicomSingleFrameFileImporter = (IMediaDirectoryFileImporter)dicomDirCompatibleCodecs.OfType<IDicomSingleFrameFileImporter>().Single();
            // Except is set-based, so besides removing the single-frame importer it also drops
            // repeated importers from the remaining list; ToArray fixes the list at construction.
            _dicomDirCompatibleCodecs = dicomDirCompatibleCodecs.Except(new[]{_dicomSingleFrameFileImporter}).ToArray();
        }

        /// <summary>
        /// Returns a List of MediaInfos.
        /// A MediaInfo could be distinguished between: 
        /// 
        /// + Plain MediaInfo without an Identifier (eg.: created by single file image import) which contain a Top Level GUID.
        /// + Plain MediaInfo with an Identifier (eg.: created by dicomDir #AVC import) which contain a Top Level GUID
        /// 
        /// + Has Identifier - No Top Level GUID - is FFP => Contains a SeriesPath with Identifier #AVC.
        /// + Has Identifier - Contains Top Level GUID - is FFP
        /// 
        /// </summary>
        public List<MediaInfo> GetMediaInfos(System.Threading.CancellationToken token = default)
        {
            #region MediaInfos from loaded SeriesPaths

            // Load from SeriesPaths
            ImportDataSource importDataSource = null;

            // The lambda reassigns importDataSource, so each stream's call receives the source
            // returned by the previous one; ToList forces the whole pass here, so importDataSource
            // is complete before the group steps below read it.
            var mediaInfoCisProviderPairs = _foundStreams
                .Select(it =>
                {
                    // A missing file gets a Fail entry instead of a call to the importer, and it
                    // is kept only if it passes the IsValidMedia filter below.
                    if (!File.Exists(it.Filepath))
                        return new { MediaInfo = MediaInfo.Fail("File not found", it.Filepath), Stream = it };

                    var mediaInfo = _dicomSingleFrameFileImporter.GetMediaInfo(it, it.SeriesPathsHolder, importDataSource);
                    importDataSource = mediaInfo.Item2;

                    return new { MediaInfo = mediaInfo.Item1, Stream = it };
                })
                .Where(it => it.MediaInfo != null && it.MediaInfo.IsValidMedia)
                .ToList();

            // Entries without a top-level Guid are all kept, while Guid entries keep only the
            // first per Guid, e.g. Guids A, A, B plus two without give four entries, the Guid-less
            // ones first.
            var ffpFileImports = mediaInfoCisProviderPairs.Where(it => !it.MediaInfo.TopLevelGuid.HasValue);
            var cars = mediaInfoCisProviderPairs.Where(it => it.MediaInfo.TopLevelGuid.HasValue).GroupBy(i => i.MediaInfo.TopLevelGuid).Select(group => group.First());
            var mediaImportInfoCisProviderProviderPairFailuresDefaultNonFFP = ffpFileImports.Concat(cars).ToList();

            // Deferred; entries without an Identifier go straight into the result and take no part
            // in grouping.
            var mediaImportInfoCisProviderProviderPairFailuresDefault =
                mediaImportInfoCisProviderProviderPairFailuresDefaultNonFFP
                    .Where(it => string.IsNullOrEmpty(it.MediaInfo.Identifier))
                    .Select(it => it.MediaInfo);

            var seriesPathGroups = mediaImportInfoCisProviderProviderPairFailuresDefaultNonFFP
                    .Where(it => !string.IsNullOrEmpty(it.MediaInfo.Identifier))
                    .GroupBy(it => it.MediaInfo.Identifier)
                    .ToList();

            var mediaInfosFromSeriesPaths = seriesPathGroups
                    .Select(it =>
                    {
                        // The representative is the first member whose DescriptorLogicalName
                        // contains "Volume" (ordinal, case-sensitive), otherwise the group's first
                        // member.
                        var cIProvider = it.FirstOrDefault(x => x.MediaInfo.DescriptorLogicalName.Contains("Volume")) ?? it.First();
                        // Uses importDataSource as left after all streams were read, not the value
                        // at the time this member was loaded.
                        var tryGetCodecResultImportInfo = GetBestCodecResult(_dicomDirCompatibleCodecs, cIProvider.Stream, importDataSource);

                        if (tryGetCodecResultImportInfo != null)
                            return tryGetCodecResultImportInfo;

                        var panInfos = it.Select(x => x.MediaInfo).ToList();
                        return TryGetFfp(importDataSource, panInfos);
                    })
                    .Where(it => it != null)
                    .ToList();

            // ToDictionary throws if two parents share an Identifier; parents with a null
            // Identifier are left out and so never receive children in the loop below.
            var cisInMediaInfo = mediaInfosFromSeriesPaths
                .Where(it => it.Identifier != null)
                .ToDictionary((key) => key.Identifier, (value) => value);

            var createdChildren = new List<MediaInfo>();

            // A group's members become children of the parent whose Identifier equals the group
            // key; if no such parent exists they are returned at top level instead.
            foreach (var loadedInfo in seriesPathGroups)
            {
                var openInfosInvolveCiS = loadedInfo.Select(it => it.MediaInfo);

                if (cisInMediaInfo.ContainsKey(loadedInfo.Key))
                {
                    var foundParent = cisInMediaInfo[loadedInfo.Key];

                    var notInVolumeRepresentatives = openInfosInvolveCiS.Where((it) => IsNotVolumeRepresentative(it, foundParent));
                    foundParent.Children.AddRange(notInVolumeRepresentatives);
                }
                else
                {
                    createdChildren.AddRange(openInfosInvolveCiS);
                }
            }

            // Result order is entries without an Identifier, then members left without a parent,
            // then the parents built from groups.
            return mediaImportInfoCisProviderProviderPairFailuresDefault
                .Concat(createdChildren)
                .Concat(mediaInfosFromSeriesPaths)
                .ToList();

            #endregion
        }

        /// <summary>
        /// Returns false only when the member's top-level Guid is already listed in the parent's
        /// ContainedGuids; members without a Guid are always attached.
        /// </summary>
        private static bool IsNotVolumeRepresentative(MediaInfo it, MediaInfo foundParent)
        {
            // Adds a limitation than previously stored files may be reimported.....

            if (it.TopLevelGuid.HasValue)
            {
               return !foundParent.ContainedGuids.Contains(it.TopLevelGuid.Value);
            }

            return true;
        }

        private static MediaInfo TryGetFfp(ImportDataSource importDataSource, List<MediaInfo> panInfos)
        {
            // Groups from GroupBy are never empty, so First does not throw for callers in this
            // class.
            var initialPanInfo = panInfos.First();

            // A parent is built only when the first member's Guid leads to an import model whose
            // parent model is an "FF.Scan"; any broken link in that chain returns null.
            if (importDataSource != null && panInfos.Any())
            {
                if (initialPanInfo.TopLevelGuid.HasValue)
                {
                    var foundImportModel = importDataSource.TryGetMbmImExport(initialPanInfo.TopLevelGuid.Value);

                    if (foundImportModel != null)
                    {
                        if (foundImportModel.Parent.HasValue)
                        {
                            var parentGenx = importDataSource.TryGetMbmImExport(foundImportModel.Parent.Value);

                            // #FingerForcePlate
                            if (parentGenx != null && parentGenx.DescriptorLogicalName == "FF.Scan")
                            {
                                // SingleOrDefault throws if more than one child of the scan is
                                // marked initial; with none, the first member's model is marked
                                // initial.
                                var initialGenx = importDataSource.TryGetMbmPyParent(parentGenx.Guid).SingleOrDefault(it => it.IsInitial);

                                if (initialGenx == null)
                                {
                                    initialGenx = foundImportModel;
                                    initialGenx.IsInitial = true;
                                }

                                // If no member carries the initial model's Guid, the first member
                                // stands in and its model is marked initial.
                                var initialPanInf = panInfos.SingleOrDefault(it => it.TopLevelGuid == initialGenx.Guid);

                                if (initialPanInf == null)
                                {
                                    initialPanInf = initialPanInfo;
                                    foundImportModel.IsInitial = true;
                                }

                                // Sums the members' sizes as long, e.g. 100, 200 and 300 give 600.
                                var calcSize = panInfos.Aggregate(0L, (l, r) => l + r.CalculatedMemorySize);

                                // The factory is deferred; the lambda captures the scan Guid and
                                // importDataSource and ignores its own arguments.
                                var fragmentPanInfo = new MediaInfo(
                                    (mediaFactory, progressSequenceFactory, parent) => FfScanFactory(mediaFactory, parentGenx.Guid, importDataSource),
                                    initialPanInf.Filepath, parentGenx.DescriptorLogicalName,
                                    initialPanInf.CreationDate, calcSize, null, null, initialPanInf.PatientInfo, false)
                                {
                                    TopLevelGuid = parentGenx.Guid,
                                    Identifier = parentGenx.Guid.ToString()
                                };

                                // Lets IsNotVolumeRepresentative skip members already attached
                                // here when GetMediaInfos adds the group's children again.
                                fragmentPanInfo.ContainedGuids =
                                    CommonImportExportTools.BoilDownToExistingValues(panInfos.Select(it => it.TopLevelGuid));
                                fragmentPanInfo.Children.AddRange(panInfos);

                                return fragmentPanInfo;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates an "FF.Scan" model carrying the given Guid and returns it with empty order and
        /// finding lists plus the extension infos and chunks found under that Guid.
        /// </summary>
        private static MediaLoadResult FfScanFactory(VelnoLin.Business.MediaManagement.Contracts.IMediaFactory mediaFactory, Guid guid, ImportDataSource importDataSource)
        {
            var ffScan = mediaFactory.CreateMediaModel<VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel>("FF.Scan");
            ((VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModelInternal)ffScan).Guid = guid;

            var findingInfos = new List<VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos.FindingImportInfo>();
            var orderInfos = new List<VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos.OrderImportInfo>();

            IReadOnlyCollection<ExtensionMediaImportInfo> extenInfos = null;
            Dictionary<string, byte[]> chunks = null;

            if (importDataSource != null)
            {
                extenInfos = importDataSource.GetExtensionMediaInfosForParent(guid);
                // Chunks from the scan and from all of its extension entries go into one
                // dictionary. A key that repeats across these Guids is taken once.
                chunks = (new[] { guid }.Concat(extenInfos.Select(it => it.Guid)))
                    .SelectMany(importDataSource.GetChunksForGuid)
                    .GroupBy((kvp) => kvp.Key)
                    .ToDictionary((group) => group.Key, (group) => group.First().Value);
            }

            // Without an importDataSource the extension infos and chunks are passed as null.
            return new MediaLoadResult(ffScan, orderInfos, findingInfos, extenInfos, chunks);
        }

        /// <summary>
        /// Importers are tried in list order and the first one that returns a non-null pair wins;
        /// its MediaInfo is returned even if null, and the data source it returns is discarded.
        /// </summary>
        private static MediaInfo GetBestCodecResult(IEnumerable<IMediaDirectoryFileImporter> mediaInfoGatherers, IDirectoryStreamProvider representative, ImportDataSource importDataSource)
        {
            foreach (var codec in mediaInfoGatherers)
            {
                var refCompatibleCodecsOpenMediaInfoPair = codec.GetMediaInfo(representative, representative.SeriesPathsHolder, importDataSource);

                if (refCompatibleCodecsOpenMediaInfoPair != null)
                {
                    return refCompatibleCodecsOpenMediaInfoPair.Item1;
                }
            }

            return null;
        }
    }
}
