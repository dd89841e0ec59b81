/*
 * Answers read-only queries from the planning API about the current media session, the current
 * patient and stored media. Media queries share one path: the summary gateway loads a summary set
 * by media or patient guid, the container builder turns it into typed containers, LINQ filters
 * keep the wanted ones, and each survivor becomes an API info object through ToMediaInfo. Volume
 * header data comes from a separate cache keyed by volume guid. QueryServiceWithLegacyData reuses
 * all of this and only replaces the legacy-data lookup, which the base class answers with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Planning.V3.Internal.Framework;
using Evvovik.Api.Planning.V3.Internal.MediaManagement;
using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.Legacy;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V3.Internal.Other
{
    internal class QueryService : IQueryService
    {
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly VolumeHeaderDataCache _volumeHeaderDataCache;
        /// <summary>
        /// Invoked on each extension query, so the registrar is obtained at call time rather than
        /// when this service is built.
        /// </summary>
        private readonly Func<MediaRegistrar> _mediaRegistrar;
        private readonly IPatientManager _patientManager;

        public QueryService(IMediaSessionManager mediaSessionManager, IPatientManager patientManager,
                            IMediaSummaryGateway mediaSummaryGateway,
                            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
                            VolumeHeaderDataCache volumeHeaderDataCache,
                            Func<MediaRegistrar> mediaRegistrar)
        {
            _mediaSessionManager = mediaSessionManager;
            _patientManager = patientManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaRegistrar = mediaRegistrar;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _volumeHeaderDataCache = volumeHeaderDataCache;
        }

        public IEnumerable<OpenWorkspaceInfo> GetOpenWorkspaces()
        {
            var session = _mediaSessionManager.CurrentMediaSession;

            // With no current session the result is an empty sequence, not null.
            if (session != null)
            {
                // ToList takes a snapshot, so later changes to the session's open workspaces don't
                // show up in the returned list.
                var openWorkspaceInfos = (from it in session.OpenMediaWorkspaces 
                                          select new OpenWorkspaceInfo(it)).ToList();
                
                return openWorkspaceInfos;
            }

            return Enumerable.Empty<OpenWorkspaceInfo>();
        }

        public PatientInfo TryGetCurrentPatient()
        {
            var patient = _patientManager.CurrentPatientModel;

            if (patient == null)
                return null;

            // The API's patient id is ExternalPatientId unless that is null, empty or whitespace,
            // in which case InternalCardId is used; an external id of "  " falls back to the card
            // id.
            var info = new PatientInfo(patient.Guid, patient.LastName, patient.FirstName, patient.Sex.ToApiType(),
                                       patient.BirthDate, patient.EntryDate,
                                       patient.InsuranceNumber,
                                       String.IsNullOrWhiteSpace(patient.ExternalPatientId)
                                           ? patient.InternalCardId
                                           : patient.ExternalPatientId, patient.Birthplace, patient.LatestMediaDate);
            return info;
        }

        /// <summary>
        /// Same lookup as TryGetExtensionMedia, but a missing match throws a plain Exception naming
        /// the type and the guid.
        /// </summary>
        public ExtensionMediaInfo GetExtensionMedia<TMedia>(Guid mediaGuid)
        {
            var foundMedia = TryGetExtensionMedia<TMedia>(mediaGuid);
            if (foundMedia == null)
                throw new Exception(String.Format("Extension media of type {0} with GUID {1} could not be found.",
                                                  typeof (TMedia).Name, mediaGuid));

            return foundMedia;
        }

        public ExtensionMediaInfo TryGetExtensionMedia<TMedia>(Guid mediaGuid)
        {
                    var mediaSummary = _mediaSummaryGateway.GetSummarySet(mediaGuid);

                    // The set loaded for this guid can hold more than the item itself, so the
                    // filter keeps only the container whose own guid matches; FirstOrDefault gives
                    // null when none matches or its type differs from TMedia.
                    return DoGetExtensionMedia<TMedia>(mediaSummary, it => it.Info.Guid == mediaGuid).FirstOrDefault();
        }

        public IEnumerable<ExtensionMediaInfo> GetExtensionMediaByParent<TMedia>(Guid parentGuid)
        {
                    var mediaSummary = _mediaSummaryGateway.GetSummarySet(parentGuid);

                    // The filter compares each container's anchor guid, so every matching
                    // extension attached to this parent is returned.
                    return DoGetExtensionMedia<TMedia>(mediaSummary, it => it.Anchor.Guid == parentGuid);
        }

        public IEnumerable<ExtensionMediaInfo> GetExtensionMediaByPatient<TMedia>(Guid patientGuid)
        {
                    var mediaSummary = _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid);
                    // No filter is passed, so every matching extension in the patient's set is
                    // returned.
                    return DoGetExtensionMedia<TMedia>(mediaSummary);
        }

        /// <summary>
        /// Keeps extension containers that are API compatible, pass the optional filter, carry the
        /// logical name registered for TMedia and are visible under ShowDeletedData.
        /// </summary>
        private IEnumerable<ExtensionMediaInfo> DoGetExtensionMedia<TMedia>(IMediaSummarySet summarySet, Func<IExtensionContainer, bool> filter = null)
        {
            var mediaConfig = _mediaRegistrar.Invoke().GetConfigurationFor(typeof (TMedia));

            var containers = from it in _mediaSummaryContainerBuilder.BuildContainer(summarySet, false).OfType<IExtensionContainer>()
                             where it.IsApiCompatible()
                             where filter == null || filter(it)
                             where it.Info.MediaDescriptor.LogicalName == mediaConfig.Item1.LogicalName
                             where it.IsVisibleByDeletionState(MediaFilter.ShowDeletedData)
                             select it.ToMediaInfo();

            // ToList runs the query once here; returning the deferred query would rebuild the
            // containers on every enumeration.
            return containers.ToList();
        }

        public IEnumerable<MediaModelTypes.MediaInfo> GetMediaByPatient(Guid patientGuid)
        {
            var mediaContainer = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid), false);
        
            // No type or compatibility filter applies here; every container visible under
            // ShowDeletedData is converted.
            var containers = from it in mediaContainer 
                             where it.IsVisibleByDeletionState(MediaFilter.ShowDeletedData)
                             select it.ToMediaInfo();

            return containers.ToList();
        }

        public VolumeMediaInfo TryGetParentFor(Guid extensionMediaGuid)
        {
                    // The typed tree is built because its nodes carry the Parent links used below.
                    var tree = _mediaSummaryContainerBuilder.BuildTypedTree(_mediaSummaryGateway.GetSummarySet(extensionMediaGuid)).ToList();

                    if (!tree.Any())
                        return null;

                    // Only the first tree is searched, and First throws if it holds no node with
                    // this guid, unlike the empty-tree case, which returns null.
                    var parentSummary = tree.First().Flatten().First(it => it.MediaSummary.Guid == extensionMediaGuid).Parent;

                    // The parent is returned only when it builds into a volume container; a parent
                    // of any other kind yields null.
                    var volume = _mediaSummaryContainerBuilder.BuildContainer(tree.First()).OfType<IVolumeContainer>().FirstOrDefault(it => it.Info.Guid == parentSummary.MediaSummary.Guid);
                    if (volume == null)
                        return null;

                    return volume.ToMediaInfo();
        }

        public VolumeMediaInfo TryGetVolume(Guid volumeGuid)
        {
                    // Despite the name this method throws: when the set yields no volume container
                    // at all, and when none of them has the requested guid.
                    var containers = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(volumeGuid), false).OfType<IVolumeContainer>().ToList();

                    if (!containers.Any())
                        throw new Exception(String.Format("The media with guid {0} was not found.", volumeGuid));

                    var target = containers.FirstOrDefault(it => it.Info.Guid == volumeGuid);
                    if (target == null)
                        throw new Exception(String.Format("The media with guid {0} is not a volume.", volumeGuid));

                    return target.ToMediaInfo();
        }

        public VolumeHeaderInfo TryLoadHeaderData(VolumeMediaInfo volumeMediaInfo)
        {
            // Only the guid of the passed info object is used, as the cache key.
            return _volumeHeaderDataCache.Get(volumeMediaInfo.Guid);
        }

        /// <summary>
        /// The base version has no legacy source and returns null; QueryServiceWithLegacyData
        /// overrides it.
        /// </summary>
        public virtual LegacyRoot TryGetLegacyDataForVolume(Guid volumeGuid)
        {
            return null;
        }
        
    }

    internal class QueryServiceWithLegacyData : QueryService, IQueryServiceWithLegacyData
    {
        /// <summary>
        /// Stored again here because the base class keeps its copies private.
        /// </summary>
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespace _metadataNamespace;

        public QueryServiceWithLegacyData(IMediaSessionManager mediaSessionManager, IPatientManager patientManager,
                            IMediaSummaryGateway mediaSummaryGateway,
                            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
                            VolumeHeaderDataCache volumeHeaderDataCache,
                            Func<MediaRegistrar> mediaRegistrar,
                            VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceRepository namespaceRepository) : base(mediaSessionManager, patientManager, mediaSummaryGateway, mediaSummaryContainerBuilder, volumeHeaderDataCache, mediaRegistrar)
        {
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            // The namespace is resolved once, at construction, and reused for every lookup.
            _metadataNamespace = namespaceRepository.GetNamespaceFor("ExternalLegacyMetadata");
        }

        public override LegacyRoot TryGetLegacyDataForVolume(Guid volumeGuid)
        {
                    var mediaSummary = _mediaSummaryGateway.GetSummarySet(volumeGuid);
                    // Single throws unless the set builds into exactly one tree; that tree's root
                    // guid is the key for the legacy metadata.
                    var scanGuid = _mediaSummaryContainerBuilder.BuildTree(mediaSummary).Single().Root.MediaSummary.Guid;

                    // The as cast turns a result of another type into null, so a missing record
                    // and a mismatched one both return null.
                    var metadata = _metadataNamespace.TryLoadMetadataFor(scanGuid, typeof(IScanModel), typeof(LegacyMetadataScan)) as LegacyMetadataScan;
                    return metadata == null ? null : new LegacyRoot(metadata);        
        }
    }
}
