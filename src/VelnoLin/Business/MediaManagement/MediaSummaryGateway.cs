/*
 * Builds media summary sets. Each public entry point first gathers a collection of media DTOs: by
 * media guids widened to their whole root-node trees, by patient key or guid, or from the tree
 * elements of one media item. All of them then hand that collection to
 * GetSummarySet(IEnumerable<MediaBaseDto>). That method looks up each distinct descriptor once,
 * loads each distinct patient once and fetches all referenced orders in one call. It then projects
 * every DTO into a MediaSummary. The async overloads follow the same paths as their sync
 * counterparts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement;

public sealed class MediaSummaryGateway : IMediaSummaryGateway
{
    /// <summary>
    /// Used only to decide whether each summary is marked loadable, through
    /// MediaExtensions.IsMediaLoadable.
    /// </summary>
    private readonly IFenterixContainer _container;
    private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
    private readonly IMediaBaseDataService _mediaBaseDataService;
    private readonly IMediaQueryDataService _mediaQueryDataService;
    private readonly ILegacyPatientDataService _legacyPatientDataService;
    private readonly IOrderDataService _orderDataService;

    public MediaSummaryGateway(IFenterixContainer container,
        IMediaBaseDescriptorManager mediaBaseDescriptorManager,
        IMediaBaseDataService mediaBaseDataService,
        IMediaQueryDataService mediaQueryDataService,
        ILegacyPatientDataService legacyPatientDataService,
        IOrderDataService orderDataService)
    {
        _container = container;
        _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        _mediaBaseDataService = mediaBaseDataService;
        _mediaQueryDataService = mediaQueryDataService;
        _legacyPatientDataService = legacyPatientDataService;
        _orderDataService = orderDataService;
    }

    /// <summary>
    /// The result covers more than the requested media. If guids A and B sit under root R and C
    /// sits under root S, the search becomes RootNode=R OR RootNode=S. It therefore returns every
    /// media item in both trees, not just A, B and C.
    /// </summary>
    public async Task<IMediaSummarySet> GetSummarySetAsync(IEnumerable<Guid> guids, CancellationToken cancellationToken)
    {
        var mediaBaseDtos = await _mediaBaseDataService.GetByGuidsAsync(guids, cancellationToken).ConfigureAwait(false);
        // Distinct keeps the OR list to one entry per root, even when several requested media
        // share that root.
        var uniqueRootNodes = mediaBaseDtos.Select(mediaBaseDto => mediaBaseDto.RootNode).Distinct();
        var orQueryList = new OrQueryList();
        foreach (var rootNode in uniqueRootNodes)
        {
            orQueryList.AddQueryEntry("RootNode", rootNode);
        }

        var allMediaBaseDtos =
            await _mediaBaseDataService.SearchMediaBaseDtosAsync(orQueryList, 0, 0, cancellationToken).ConfigureAwait(false);
        return GetSummarySet(allMediaBaseDtos);
    }

    /// <summary>
    /// Checks that the model is not null and that its Key is a valid key before querying. Only Key
    /// is used for the lookup.
    /// </summary>
    public IMediaSummarySet GetSummarySet(IPatientModel patientModel)
    {
        Assertion.NotNull(patientModel, () => patientModel);
        ArgumentAssert.InRangeOfAKey(patientModel.Key, "patientModel.Key");

        return GetSummarySetByPatientKey(patientModel.Key);
    }

    public async Task<IMediaSummarySet> GetSummarySetAsync(IPatientModel patientModel, CancellationToken cancellationToken)
    {
        Assertion.NotNull(patientModel, () => patientModel);
        ArgumentAssert.InRangeOfAKey(patientModel.Key, "patientModel.Key");

        // Both the guid and the key are passed, but the lookup in the helper is done by key alone.
        return await GetSummarySetByPatientKeyAsync(patientModel.Guid, patientModel.Key, cancellationToken);
    }

    private IMediaSummarySet GetSummarySetByPatientKey(int patientKey)
    {
        var mediaBaseDtos = _mediaQueryDataService.GetAllFromPatientByKey(patientKey, 0, 0, true);
        return GetSummarySet(mediaBaseDtos);
    }

    private async Task<IMediaSummarySet> GetSummarySetByPatientKeyAsync(Guid patientGuid, int patientKey, CancellationToken cancellationToken)
    {
        // GetAllFromPatientByKey is synchronous, so it is moved onto the thread pool. Task.Run
        // only uses the token to avoid starting the work if it is already cancelled. The query
        // itself receives no token.
        var mediaBaseDtos = await Task.Run(() => _mediaQueryDataService.GetAllFromPatientByKey(patientKey, 0, 0, true), cancellationToken)
            .WaitAsync(-1, cancellationToken).ConfigureAwait(false);
        return GetSummarySet(mediaBaseDtos);
    }

    public IMediaSummarySet GetSummarySetByPatientGuid(Guid patient)
    {
        // Turns the patient guid into the integer key through the legacy patient service, then
        // reuses the key-based path.
        var patientKey = _legacyPatientDataService.GetByGuid(patient).Key;
        return GetSummarySetByPatientKey(patientKey);
    }

    /// <summary>
    /// Sync twin of the guid-based async overload. It does the same widening of the requested media
    /// to every item under their root nodes.
    /// </summary>
    public IMediaSummarySet GetSummarySet(IEnumerable<Guid> guids)
    {
        var mediaBaseDtos = _mediaBaseDataService.GetByGuids(guids);
        var uniqueRootNodes = mediaBaseDtos.Select(mediaBaseDto => mediaBaseDto.RootNode).Distinct();
        var orQueryList = new OrQueryList();
        foreach (var rootNode in uniqueRootNodes)
        {
            orQueryList.AddQueryEntry("RootNode", rootNode);
        }

        var allMediaBaseDtos = _mediaBaseDataService.SearchMediaBaseDtos(orQueryList, 0, 0);
        return GetSummarySet(allMediaBaseDtos);
    }

    public IMediaSummarySet GetSummarySet(Guid mediaGuid)
    {
        // The tree elements of the given media go straight into the shared pipeline, without any
        // root-node expansion.
        var treeElements = _mediaQueryDataService.GetTreeElementsForMedia(mediaGuid);
        return GetSummarySet(treeElements);
    }

    /// <summary>
    /// Each input DTO yields exactly one summary, but the grouping steps reorder them. For example,
    /// input X(descriptor A, patient 1), Y(B, 2), Z(A, 2) gives descriptor groups A:[X,Z] and
    /// B:[Y], which flatten to X,Z,Y. Patient groups are then 1:[X] and 2:[Z,Y], so the output
    /// order is X,Z,Y.
    /// </summary>
    public IMediaSummarySet GetSummarySet(IEnumerable<MediaBaseDto> mediaEntities)
    {
        // Grouping by logical name means GetByLogicalName runs once per distinct descriptor rather
        // than once per DTO.
        var mediaBaseDtosWithDescriptor = mediaEntities.GroupBy(mediaBaseDto => mediaBaseDto.Descriptor.LogicalName)
            .Select(mediaBaseDtos => new MediaBaseDtosDescriptorModelPair
            {
                MediaBaseDtos = mediaBaseDtos,
                DescriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(mediaBaseDtos.Key)
            });
        var mediaBaseDtosWithDescriptorAndPatient = mediaBaseDtosWithDescriptor
            .SelectMany(mediaBaseDtosDescriptorModelPair => mediaBaseDtosDescriptorModelPair.MediaBaseDtos.Select(mediaBaseDto =>
                new MediaDtoDescriptorModelPair
                {
                    MediaDto = mediaBaseDto,
                    DescriptorModel = mediaBaseDtosDescriptorModelPair.DescriptorModel
                }).ToList());

        // Grouping by PatientKey loads each patient once. DTOs with no patient key form one group
        // whose Patient stays null, and their summaries later get a null PatientInfo.
        var mediaBaseDtosByPatient = mediaBaseDtosWithDescriptorAndPatient.GroupBy(
                mediaBaseDtoWithDescriptor => mediaBaseDtoWithDescriptor.MediaDto.PatientKey)
            .Select(mediaDtoDescriptorModelPairs => new MediaBaseDtosPatientPair
            {
                MediaBaseDtos = mediaDtoDescriptorModelPairs,
                Patient = mediaDtoDescriptorModelPairs.Key is { } keyValue ? _legacyPatientDataService.GetByKey(keyValue) : null
            });

        // ToList forces the lazy descriptor and patient lookups to run here, exactly once. The
        // list is enumerated twice below, for the order keys and for the projection, and without
        // materializing it both lookups would repeat.
        var mediaDtosDescriptorModelPatientContainers = mediaBaseDtosByPatient.SelectMany(
            mediaBaseDtosPatientPair => mediaBaseDtosPatientPair.MediaBaseDtos.Select(
                mediaBaseDtoWithDescriptorModel => new MediaDtosDescriptorModelPatientContainer
                {
                    MediaDto = mediaBaseDtoWithDescriptorModel.MediaDto,
                    DescriptorModel = mediaBaseDtoWithDescriptorModel.DescriptorModel,
                    Patient = mediaBaseDtosPatientPair.Patient
                })).ToList();
        // Collects the order ids of all media that have one and fetches those orders in a single
        // call.
        var ordersForMediaBaseDtos = _orderDataService.GetAllByKeys(mediaDtosDescriptorModelPatientContainers.Where(
            mediaDtosDescriptorModelPatientContainer =>
                mediaDtosDescriptorModelPatientContainer.MediaDto.OrderId.HasValue).Select(
            mediaDtosDescriptorModelPatientContainer => mediaDtosDescriptorModelPatientContainer.MediaDto.OrderId.Value));

        // Each media is matched to its order by a linear search on Key. A media with no OrderId,
        // or whose order was not returned, gets a null Order and so a null order guid in its
        // summary.
        var mediaDtosDescriptorModelPatientOrderContainers =
            mediaDtosDescriptorModelPatientContainers.Select(mediaDtosDescriptorModelPatientContainer =>
                new MediaDtosDescriptorModelPatientOrderContainer
                {
                    MediaDto = mediaDtosDescriptorModelPatientContainer.MediaDto,
                    DescriptorModel = mediaDtosDescriptorModelPatientContainer.DescriptorModel,
                    Patient = mediaDtosDescriptorModelPatientContainer.Patient,
                    Order = ordersForMediaBaseDtos.FirstOrDefault(orderDto =>
                        orderDto.Key == mediaDtosDescriptorModelPatientContainer.MediaDto.OrderId)
                });

        // The loadable flag is true for any MediaLoadableInfo result other than NotLoadable.
        // Anatomic regions fall back to the DTO descriptor's DefaultAnatomicRegions when the
        // media's own string is null or empty. Patient details are copied into a PatientInfo only
        // when a patient was found.
        var mediaSummaries = mediaDtosDescriptorModelPatientOrderContainers.Select(
            mediaDtosDescriptorModelPatientOrderContainer => new MediaSummary(
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.Key,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.Guid,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.RootNode,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.Parent,
                mediaDtosDescriptorModelPatientOrderContainer.Order?.Guid,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.Name,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.IsInitial,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.CreationTimeStamp,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.InsertionTimeStamp,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.LatestUseDateTime,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.PreviewFilePath,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.ImportHash,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.IsDeleted,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.IsHidden,
                MediaExtensions.IsMediaLoadable(_container,
                    mediaDtosDescriptorModelPatientOrderContainer.DescriptorModel.Category,
                    mediaDtosDescriptorModelPatientOrderContainer.DescriptorModel.LogicalName) != MediaLoadableInfo.NotLoadable,
                ClassicRegionCollection.SafeDeserialize(
                    string.IsNullOrEmpty(mediaDtosDescriptorModelPatientOrderContainer.MediaDto.AnatomicRegions)
                        ? mediaDtosDescriptorModelPatientOrderContainer.MediaDto.Descriptor.DefaultAnatomicRegions
                        : mediaDtosDescriptorModelPatientOrderContainer.MediaDto.AnatomicRegions),
                mediaDtosDescriptorModelPatientOrderContainer.DescriptorModel,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.FilePath,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.OutsourcedDate,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.OutsourcingType,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.OutsourcingVolume,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.OutsourcedLocation,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.OutsourcedFile,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.WasCreatedOnSite,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.MediaModified,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.State,
                mediaDtosDescriptorModelPatientOrderContainer.MediaDto.IsReimport,
                mediaDtosDescriptorModelPatientOrderContainer.Patient is null
                    ? null
                    : new PatientInfo(mediaDtosDescriptorModelPatientOrderContainer.Patient.Guid,
                        mediaDtosDescriptorModelPatientOrderContainer.Patient.FirstName,
                        mediaDtosDescriptorModelPatientOrderContainer.Patient.LastName,
                        mediaDtosDescriptorModelPatientOrderContainer.Patient.InsuranceNumber,
                        mediaDtosDescriptorModelPatientOrderContainer.Patient.BirthDate,
                        mediaDtosDescriptorModelPatientOrderContainer.Patient.CardId,
                        mediaDtosDescriptorModelPatientOrderContainer.Patient.IsCardIdExternal))).ToList();

        // The ToList above fixes the summaries before wrapping, so the set never re-runs the order
        // matching or the descriptor loadability checks.
        return new MediaSummarySet(mediaSummaries);
    }
}
