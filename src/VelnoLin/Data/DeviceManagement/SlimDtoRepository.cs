using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.DeviceManagement;

/// <summary>
/// Utility methods for loading and saving slim dtos that involve relationships.
/// </summary>
internal class SlimDtoRepository
{
    private readonly IDataRepository _dataRepository;

    /// <summary>
    /// Creates a new instance of <see cref="SlimDtoRepository"/>
    /// </summary>
    public SlimDtoRepository(IDataRepository dataRepository)
    {
        _dataRepository = dataRepository;
    }

    /// <summary>
    /// Loads a parent device given the specified hardware set.
    /// </summary>
    public DeviceSlimDto? TryLoadDevice(HardwareSetSlimDto hardwareSetDto, bool includeDeleted)
    {
        // A hardware set without a DeviceId has no parent device to load, so the result is null
        // rather than a query.
        if (!hardwareSetDto.DeviceId.HasValue)
            return null;

        var query = new AndQueryList();
        query.AddQueryEntry("Key", hardwareSetDto.DeviceId.Value);
        query.AddIncludeDeletedFilterCriteria(includeDeleted);
        // SingleOrDefault yields null when the device is missing or is filtered out as deleted. It
        // throws if more than one record shares the key.
        return _dataRepository.Search<DeviceSlimDto>(query).SingleOrDefault();
    }

    /// <summary>
    /// Checks if there is a hardware set hardware component relationship between the provided hardware set and hardware component.
    /// </summary>
    public bool IsAssociatedWith(HardwareSetSlimDto hardwareSetDto, HardwareComponentSlimDto hardwareComponentDto)
    {
        var query = new AndQueryList();
        // Both keys are ANDed, so this finds the one link between this set and this component, not
        // any link of either.
        query.AddQueryEntry("HardwareSetId", hardwareSetDto.Key);
        query.AddQueryEntry("HardwareComponentId", hardwareComponentDto.Key);

        return _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(query).Any();
    }

    /// <summary>
    /// Associates the provided hardware set with the provided hardware component.
    /// </summary>
    public void AssociateWith(HardwareSetSlimDto hardwareSetDto, HardwareComponentSlimDto hardwareComponentDto)
    {
        // This inserts without checking for an existing row. Calling it twice for the same pair
        // stores a duplicate, and RemoveAssociationBetween then fails on Single.
        var model = new HardwareSetHardwareComponentRelationshipDto()
        {
            HardwareSetId = hardwareSetDto.Key,
            HardwareComponentId = hardwareComponentDto.Key
        };

        _dataRepository.Insert(model);
    }

    /// <summary>
    /// Removes the association between the provided hardware set and the provided hardware component.
    /// </summary>
    public void RemoveAssociationBetween(HardwareSetSlimDto hardwareSetDto, HardwareComponentSlimDto hardwareComponentDto)
    {
        var query = new AndQueryList();
        query.AddQueryEntry("HardwareSetId", hardwareSetDto.Key);
        query.AddQueryEntry("HardwareComponentId", hardwareComponentDto.Key);

        // Single throws when no relationship row matches, or when more than one does, so callers
        // must know the pair is linked exactly once. Check with IsAssociatedWith first if that is
        // not certain.
        var model = _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(query).Single();
        _dataRepository.Delete(model);
    }

    /// <summary>
    /// Loads all <see cref="HardwareComponentSlimDto"/> associated with this <see cref="HardwareSetSlimDto"/>.
    /// </summary>
    public IList<HardwareComponentSlimDto> LoadComponents(HardwareSetSlimDto hardwareSetDto, bool includeDeleted)
    {
        var relationshipQuery = new AndQueryList();
        relationshipQuery.AddQueryEntry("HardwareSetId", hardwareSetDto.Key);

        // Only the component keys are taken from the link rows. The deleted filter applies later
        // to the components themselves, not to the relationship rows.
        var relationships = _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(relationshipQuery).Select(relationShipDto => relationShipDto.HardwareComponentId)
            .ToList();
        // Returning early skips the second query. That avoids sending an empty ContainedWithin key
        // list. The caller always gets a new, mutable empty list, never null.
        if (!relationships.Any())
            return new List<HardwareComponentSlimDto>();

        var query = new AndQueryList();
        // The key list is passed whole, so a set with 3 linked components yields one query over 3
        // keys, not 3 queries.
        query.AddQueryEntry("Key", relationships, QueryOperator.In);
        query.AddIncludeDeletedFilterCriteria(includeDeleted);
        return _dataRepository.Search<HardwareComponentSlimDto>(query);
    }

    /// <summary>
    /// Loads all <see cref="HardwareSetSlimDto"/> associated with this <see cref="HardwareComponentSlimDto"/>.
    /// </summary>
    public IList<HardwareSetSlimDto> LoadHardwareSets(HardwareComponentSlimDto hardwareComponentDto, bool includeDeleted)
    {
        var relationshipQuery = new AndQueryList();
        relationshipQuery.AddQueryEntry("HardwareComponentId", hardwareComponentDto.Key);

        var relationships = _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(relationshipQuery).Select(relationShipDto => relationShipDto.HardwareSetId)
            .ToList();
        // Returning early avoids a second query with an empty key list, mirroring LoadComponents.
        if (!relationships.Any())
            return new List<HardwareSetSlimDto>();

        var query = new AndQueryList();
        query.AddQueryEntry("Key", relationships, QueryOperator.In);
        query.AddIncludeDeletedFilterCriteria(includeDeleted);
        return _dataRepository.Search<HardwareSetSlimDto>(query);
    }

    /// <summary>
    /// Loads all media associated with this quality check.
    /// </summary>
    public IList<MediaBaseSlimDto> LoadMedia(QualityCheckSlimDto qualityCheckDto, bool includeDeleted)
    {
        var relationshipQuery = new AndQueryList();
        relationshipQuery.AddQueryEntry("QualityCheckId", qualityCheckDto.Key);

        // The relationship rows are matched on QualityCheckId alone. The deleted filter is applied
        // only to the media records.
        var relationships = _dataRepository.Search<MediaBaseQualityCheckRelationshipDto>(relationshipQuery).Select(relationShipDto => relationShipDto.MediaBaseId)
            .ToList();
        // Returning early avoids a second query with an empty key list when the check has no media
        // rows.
        if (!relationships.Any())
            return new List<MediaBaseSlimDto>();

        var query = new AndQueryList();
        query.AddQueryEntry("Key", relationships, QueryOperator.In);
        query.AddIncludeDeletedFilterCriteria(includeDeleted);
        return _dataRepository.Search<MediaBaseSlimDto>(query);
    }

    /// <summary>
    /// Load all quality checks conducted on the specified hardware set.
    /// </summary>
    public IList<QualityCheckSlimDto> LoadQualityChecks(HardwareSetSlimDto hardwareSetDto, bool includeDeleted = false)
    {
        // The deleted filter is added first here, but the entries are ANDed, so the order does not
        // change the result.
        var query = new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted);
        query.AddQueryEntry("HardwareSetId", hardwareSetDto.Key);
        return _dataRepository.Search<QualityCheckSlimDto>(query);
    }

    /// <summary>
    /// Loads all known constancy quality checks.
    /// </summary>
    public IList<QualityCheckSlimDto> LoadAllConstancyQualityChecks(bool includeDeleted)
    {
        var query = new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted);
        query.AddQueryEntry("AcceptanceQualityCheckId", null, QueryOperator.NotEq);
        return _dataRepository.Search<QualityCheckSlimDto>(query);
    }

    /// <summary>
    /// Loads all known acceptance quality checks.
    /// </summary>
    public IList<QualityCheckSlimDto> LoadAllAcceptanceQualityChecks(bool includeDeleted)
    {
        var query = new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted);
        query.AddQueryEntry("AcceptanceQualityCheckId", null, QueryOperator.Eq);
        return _dataRepository.Search<QualityCheckSlimDto>(query);
    }

    /// <summary>
    /// Loads all acceptance quality checks conducted on the specified hardware set.
    /// </summary>
    public IList<QualityCheckSlimDto> LoadAcceptanceQualityChecks(HardwareSetSlimDto hardwareSetDto, bool includeDeleted)
    {
        var query = new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted);
        query.AddQueryEntry("HardwareSetId", hardwareSetDto.Key);
        query.AddQueryEntry("AcceptanceQualityCheckId", null, QueryOperator.Eq);
        return _dataRepository.Search<QualityCheckSlimDto>(query);
    }

    /// <summary>
    /// Loads the acceptance quality check associated with this constancy quality check.
    /// </summary>
    public QualityCheckSlimDto? TryLoadParent(QualityCheckSlimDto qualityCheckDto, bool includeDeleted)
    {
        // A check with no AcceptanceQualityCheckId has no parent. The method returns null without
        // querying.
        if (!qualityCheckDto.AcceptanceQualityCheckId.HasValue)
            return null;

        var query = new AndQueryList();
        query.AddQueryEntry("Key", qualityCheckDto.AcceptanceQualityCheckId.Value);
        query.AddIncludeDeletedFilterCriteria(includeDeleted);
        // Null is returned both when the parent does not exist and when includeDeleted is false
        // and the parent is soft-deleted.
        return _dataRepository.Search<QualityCheckSlimDto>(query).SingleOrDefault();
    }

    /// <summary>
    /// Loads the constancy quality checks associated with this acceptance quality check.
    /// </summary>
    public IList<QualityCheckSlimDto> LoadChildren(QualityCheckSlimDto qualityCheckDto, bool includeDeleted = false)
    {
        var query = new AndQueryList();
        // Children are found by their AcceptanceQualityCheckId pointing at this check's Key.
        query.AddQueryEntry("AcceptanceQualityCheckId", qualityCheckDto.Key);

        query.AddIncludeDeletedFilterCriteria(includeDeleted);
        return _dataRepository.Search<QualityCheckSlimDto>(query);
    }

    /// <summary>
    /// Loads the matching hardware set that matches this quality check's <see cref="QualityCheckSlimDto.HardwareSetId"/>.
    /// </summary>
    public HardwareSetSlimDto? TryLoadHardwareSet(QualityCheckSlimDto qualityCheckDto, bool includeDeleted)
    {
        // A quality check without a HardwareSetId returns null without querying.
        if (!qualityCheckDto.HardwareSetId.HasValue)
            return null;

        var query = new AndQueryList();
        query.AddQueryEntry("Key", qualityCheckDto.HardwareSetId.Value);
        query.AddIncludeDeletedFilterCriteria(includeDeleted);
        return _dataRepository.Search<HardwareSetSlimDto>(query).SingleOrDefault();
    }

    /// <summary>
    /// Loads all associated hardware sets given the specified device.
    /// </summary>
    public IList<HardwareSetSlimDto> LoadHardwareSets(DeviceSlimDto deviceDto, bool includeDeleted = false)
    {
        var query = new AndQueryList();
        // Hardware sets point to their device through DeviceId. No relationship table is involved,
        // unlike the component links.
        query.AddQueryEntry("DeviceId", deviceDto.Key);
        query.AddIncludeDeletedFilterCriteria(includeDeleted);
        return _dataRepository.Search<HardwareSetSlimDto>(query);
    }

    /// <summary>
    /// Loads all records of the type, the deleted ones only if asked for.
    /// </summary>
    public IList<T> GetAll<T>(bool includeDeleted) where T : DtoStandardBase
        => _dataRepository.Search<T>(new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted));

    /// <summary>
    /// Loads the device that is not deleted with the given UID, or null.
    /// </summary>
    public DeviceSlimDto? TryGetByUid(string deviceUid)
        => FindNotDeleted<DeviceSlimDto>("DeviceUid", deviceUid).FirstOrDefault();

    /// <summary>
    /// Loads the hardware component that is not deleted with the given name, or null.
    /// </summary>
    public HardwareComponentSlimDto? TryGetHardwareComponentByName(string name)
        => FindNotDeleted<HardwareComponentSlimDto>("Name", name).FirstOrDefault();

    /// <summary>
    /// Loads the hardware set that is not deleted with the given name, or null.
    /// </summary>
    public HardwareSetSlimDto? TryGetHardwareSetByName(string name)
        => FindNotDeleted<HardwareSetSlimDto>("Name", name).FirstOrDefault();

    /// <summary>
    /// Loads all hardware components that are not deleted with the given manufacturer's serial number.
    /// </summary>
    public IList<HardwareComponentSlimDto> FindMatchingHardwareComponentsBySerialNumber(string serialNumber)
        => FindNotDeleted<HardwareComponentSlimDto>("SerialNumber", serialNumber);

    private IList<T> FindNotDeleted<T>(string property, object value) where T : DtoStandardBase
    {
        var query = new AndQueryList().AddIncludeDeletedFilterCriteria(false);
        query.AddQueryEntry(property, value);
        return _dataRepository.Search<T>(query);
    }
}
