extern alias aspnetcore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using aspnetcore::System.Web.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using AndQueryList = VelnoLin.Tools.Extensions.Query.AndQueryList;
using OrQueryList = VelnoLin.Tools.Extensions.Query.OrQueryList;

namespace VelnoLin.Data.DeviceManagement
{
    [Route("v{version:apiVersion}")]
    [ApiVersion("2")]
    public partial class DeviceService : ApiController, IDeviceServiceInternal, IDeviceService
    {
        private readonly IDataRepository _dataRepository;
        private readonly ReaderWriterLockSlim _lock;
        private readonly SlimDtoRepository _specializedRepository;
        private readonly JsonSerializerSettings _qualityCheckJsonSerializerSettings;

        /// <summary>
        /// The device records are read and written through the repository that the factory hands out; readers share
        /// the lock, writers hold it alone (a writer may read within its write lock).
        /// </summary>
        public DeviceService(DeviceServiceRepositoryFactory repositoryFactory)
        {
            _dataRepository = repositoryFactory.GetRepository();
            _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            _specializedRepository = new SlimDtoRepository(_dataRepository);
            _qualityCheckJsonSerializerSettings = new JsonSerializerSettings();
        }

        /// <summary>
        /// Throws NotFound for an unknown guid before the deleted-state check runs.
        /// </summary>
        private T Delete<T>(Guid guid) where T : DtoStandardBase
        {
            return Delete(GetByGuid<T>(guid));
        }

        private T Delete<T>(T dto) where T : DtoStandardBase
        {
            // Deleting an already deleted entity is rejected with ExpectationFailed rather than
            // silently saved again.
            AssertNotDeleted(dto);
            dto.MarkAsDeleted(DateTime.Now);
            _dataRepository.Save(dto);
            return dto;
        }

        private T Undelete<T>(Guid guid) where T : DtoStandardBase
        {
            return Undelete(GetByGuid<T>(guid));
        }

        private T Undelete<T>(T dto) where T : DtoStandardBase
        {
            // Restoring requires the entity to be currently deleted, which mirrors the check in
            // Delete.
            AssertIsDeleted(dto);
            dto.MarkAsUnDeleted();
            _dataRepository.Save(dto);
            return dto;
        }

        private void AssertIsDeleted(DtoStandardBase dto)
        {
            if (!dto.IsDeleted)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, "Cannot perform the operation on a not deleted entity.");
        }

        private void AssertNotDeleted(DtoStandardBase dto)
        {
            if (dto.IsDeleted)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, "Cannot perform the operation on a deleted entity.");
        }

        /// <summary>
        /// Gets a DTO by guid. Errors if it can not find exactly one DTO.
        /// </summary>
        private T GetByGuid<T>(Guid guid) where T : DtoBase
        {
            var dto = TryGetByGuid<T>(guid);

            // SingleOrDefault in TryGetByGuid throws instead if more than one DTO shares the guid.
            if (dto == null)
                throw this.HttpException(HttpStatusCode.NotFound, $"DTO {typeof(T).Name} with guid {guid} was not present in the DB.");

            return dto;
        }

        /// <summary>
        /// Tries to get a DTO by guid, returns null if none is found.
        /// </summary>
        private T TryGetByGuid<T>(Guid guid) where T : DtoBase => TryFind<T>(false, new QueryToken("Guid", guid)).SingleOrDefault();

        /// <summary>
        /// Finds all dtos matching the query.
        /// </summary>
        private IReadOnlyCollection<T> TryFind<T>(bool useOrQuery, params QueryToken[] queryEntries) where T : DtoBase
        {
            // When useOrQuery is false, all tokens must match. With no tokens, the result depends
            // on how the query list handles an empty list.
            IQueryList queryList = useOrQuery ? new OrQueryList() : new AndQueryList();

            foreach (var queryToken in queryEntries)
            {
                queryList.AddQueryEntry(queryToken.Property, queryToken.Value);
            }

            return _dataRepository.Search<T>(queryList).ToList();
        }

        /// <summary>
        /// Searches for all instances of <see cref="T"/> using the supplied <see cref="IQueryList"/> to control the
        /// query.
        /// 
        /// Exposed to other libraries, not to the webservice.
        /// </summary>
        /// <typeparam name="T">Type of instance to search for.</typeparam>
        /// <param name="queryList">The QueryList used to query the domain model.</param>
        public IReadOnlyCollection<T> Search<T>(IQueryList queryList, int pageSize, int pageIndex) where T : DtoBase
        {
            return _dataRepository.Search<T>(queryList, pageSize, pageIndex).ToList();
        }

        [HttpPost]
        [ActionName("AssociateHardwareSetToComponent")]
        [Route("hardwareSet/{hardwareSet}/associate")]
        public void AssociateHardwareSetToComponent(Guid hardwareSet, [FromBody] Guid hardwareComponent)
        {
            // Both lookups and the save share one write lock, so the association is not
            // interleaved with other writers. An unknown guid on either side throws NotFound and
            // nothing is saved.
            _lock.Write(() => AssociateWith(hardwareSet, hardwareComponent));
        }

        [ActionName("RemoveHardwareSetToComponentAssociation")]
        [HttpPost]
        [Route("hardwareSet/{hardwareSet}/disassociate")]
        public void RemoveHardwareSetToComponentAssociation(Guid hardwareSet, [FromBody] Guid hardwareComponent)
        {
            _lock.Write(() => RemoveAssociationBetween(hardwareSet, hardwareComponent));
        }

        /// <summary>
        /// Associate a quality check to the supplied media instance.
        /// </summary>
        [ActionName("RemoveHardwareSetToComponentAssociation")]
        [Route("qualityCheck/{qualityCheck}/associate")]
        [HttpPost]
        public void AssociateMediaToQualityCheck([FromBody] Guid rootMedia, Guid qualityCheck)
        {
            _lock.Write(() => AssociateQualityCheckWith(qualityCheck, rootMedia));
        }

        /// <summary>
        /// This route returns <see cref="QualityCheckInfo"/>, but the JSON contains data from all specialized types.
        /// By using GetQualityChecks you need to know what you are going to get.
        /// </summary>
        [ActionName("GetQualityChecks")]
        [Route("qualityCheck")]
        [HttpGet]
        public IActionResult GetQualityChecksActionResult(bool includeDeleted = false) =>
            Json(GetQualityChecks(includeDeleted), _qualityCheckJsonSerializerSettings);

        /// <inheritdoc />
        public QualityCheckInfo TryGetQualityCheckByGuid(Guid guid)
        {
            // This lookup does not take the read lock, unlike the list methods. Deleted checks are
            // filtered out in the query, so a soft-deleted guid yields null here.
            var dto = TryFind<QualityCheckSlimDto>(false,
                new QueryToken("Guid", guid),
                new QueryToken("IsDeleted", false)).SingleOrDefault();

            if (dto == null)
                return null;

            return dto.Map(MapContext.Start(_specializedRepository));
        }

        /// <summary>
        /// This route returns <see cref="QualityCheckInfo"/>, but the JSON contains data from all specialized types.
        /// By using TryGetQualityCheckByGuid you need to know what you are going to get.
        /// </summary>
        [ActionName("TryGetQualityCheckByGuid")]
        [Route("qualityCheck/{guid}")]
        [HttpGet]
        public IActionResult TryGetQualityCheckByGuidActionResult(Guid guid) =>
            Json(TryGetQualityCheckByGuid(guid), _qualityCheckJsonSerializerSettings);

        /// <summary>
        /// This route returns a specific JSON representation of <see cref="AcceptanceQualityCheckInfo"/>.
        /// Note that the link between version 1 and version 2 of device service have been severed,
        /// it is not possible to get old data from the new service, you have to specify the specific
        /// QualityCheck type in order to get correct deserialization.
        /// </summary>
        [ActionName("GetAcceptanceQualityChecks")]
        [Route("qualityCheck/acceptance")]
        [HttpGet]
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecks(bool includeDeleted = false)
        {
            return _lock.Read(() =>
            {
                return _specializedRepository.LoadAllAcceptanceQualityChecks(includeDeleted)
                    .Select(x => (AcceptanceQualityCheckInfo)x.Map(MapContext.Start(_specializedRepository), includeDeleted)).ToArray();
            });
        }

        /// <summary>
        /// This route returns a specific JSON representation of <see cref="AcceptanceQualityCheckInfo"/>.
        /// Note that the link between version 1 and version 2 of device service have been severed,
        /// it is not possible to get old data from the new service, you have to specify the specific
        /// QualityCheck type in order to get correct deserialization.
        /// </summary>
        [ActionName("TryGetAcceptanceQualityCheckByGuid")]
        [Route("qualityCheck/acceptance/{guid}")]
        [HttpGet]
        public AcceptanceQualityCheckInfo TryGetAcceptanceQualityCheckByGuid(Guid guid)
        {
            // The as cast yields null both when no check matches and when the guid belongs to
            // another quality check type, so callers cannot tell these apart.
            return TryGetQualityCheckByGuid(guid) as AcceptanceQualityCheckInfo;
        }

        /// <summary>
        /// This route returns a specific JSON representation of <see cref="ConstancyQualityCheckInfo"/>.
        /// Note that the link between version 1 and version 2 of device service have been severed,
        /// it is not possible to get old data from the new service, you have to specify the specific
        /// QualityCheck type in order to get correct deserialization.
        /// </summary>
        [ActionName("GetConstancyQualityChecks")]
        [Route("qualityCheck/constancy")]
        [HttpGet]
        public ConstancyQualityCheckInfo[] GetConstancyQualityChecks(bool includeDeleted = false)
        {
            return _lock.Read(() =>
            {
                return _specializedRepository.LoadAllConstancyQualityChecks(includeDeleted)
                    .Select(x => (ConstancyQualityCheckInfo)x.Map(MapContext.Start(_specializedRepository), includeDeleted)).ToArray();
            });
        }

        /// <summary>
        /// This route returns a specific JSON representation of <see cref="ConstancyQualityCheckInfo"/>.
        /// Note that the link between version 1 and version 2 of device service have been severed,
        /// it is not possible to get old data from the new service, you have to specify the specific
        /// QualityCheck type in order to get correct deserialization.
        /// </summary>
        [ActionName("TryGetConstancyQualityCheckByGuid")]
        [Route("qualityCheck/constancy/{guid}")]
        [HttpGet]
        public ConstancyQualityCheckInfo TryGetConstancyQualityCheckByGuid(Guid guid)
        {
            // Yields null both for a missing guid and for a guid that names an acceptance check
            // rather than a constancy check.
            return TryGetQualityCheckByGuid(guid) as ConstancyQualityCheckInfo;
        }

        /// <summary>
        /// Gets acceptance quality checks associated (via chain of devices, hardware sets and media) to the supplied device.
        /// </summary>
        [HttpGet]
        [ActionName("GetAcceptanceQualityChecksByDevice")]
        [Route("device/{deviceGuid}/qualityCheck/acceptance")]
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByDevice(Guid deviceGuid, bool includeDeleted = false)
        {
            // Throws NotFound before any loading when the device guid is unknown. Deleted devices
            // are still found, because GetByGuid does not filter on IsDeleted.
            var deviceDto = GetByGuid<DeviceSlimDto>(deviceGuid);

            // Flattens the checks of every hardware set on the device. The direct cast throws if
            // the mapper returns a non-acceptance type for any entry.
            return _specializedRepository.LoadHardwareSets(deviceDto, includeDeleted)
                .SelectMany(x => _specializedRepository.LoadAcceptanceQualityChecks(x, includeDeleted))
                .Select(x => (AcceptanceQualityCheckInfo)x.Map(MapContext.Start(_specializedRepository), includeDeleted)).ToArray();
        }

        /// <summary>
        /// Gets acceptance quality checks associated (via chain of device and media) to the supplied hardware set.
        /// </summary>
        [HttpGet]
        [ActionName("GetAcceptanceQualityChecksByHardwareSet")]
        [Route("hardwareSet/{hwSetGuid}/qualityCheck/acceptance")]
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByHardwareSet(Guid hwSetGuid, bool includeDeleted = false)
        {
            var hardwareSetDto = GetByGuid<HardwareSetSlimDto>(hwSetGuid);

            // Cast throws InvalidCastException if any mapped entry is not an
            // AcceptanceQualityCheckInfo.
            return _specializedRepository.LoadAcceptanceQualityChecks(hardwareSetDto, includeDeleted)
                .Select(x => x.Map(MapContext.Start(_specializedRepository), includeDeleted)).Cast<AcceptanceQualityCheckInfo>().ToArray();
        }

        [ActionName("DeleteQualityCheck")]
        [HttpDelete]
        [Route("qualityCheck/{qualityCheck}")]
        public void DeleteQualityCheck(Guid qualityCheck)
        {
            _lock.Write(() =>
            {
                // Looks up the base QualityCheckDto so both acceptance and constancy checks can be
                // soft-deleted through this one route.
                var media = GetByGuid<QualityCheckSlimDto>(qualityCheck);

                Delete(media);
            });
        }

        /// <inheritdoc />
        public bool QualityCheckExists(Guid qualityCheckGuid, bool includeDeleted = false)
        {
            return _lock.Read(() =>
            {
                var filter = new AndQueryList()
                    .AddQueryEntry("Guid", qualityCheckGuid)
                    .AddIncludeDeletedFilterCriteria(includeDeleted);

                // Page size 1 at page 0 is enough for an existence test.
                return _dataRepository.Search<QualityCheckSlimDto>(filter, 1, 0).Any();
            });
        }
    }
}
