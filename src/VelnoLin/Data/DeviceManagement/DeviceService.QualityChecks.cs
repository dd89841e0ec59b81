/*
 * Creates, restores and deletes quality checks, and searches and adds devices, through the shared
 * _dataRepository and _specializedRepository. Each add method validates its input, loads the
 * referenced parent entity by Guid, checks a rule that depends on that parent, then inserts a DTO
 * built from the info object and maps the stored DTO back to an API info object. Undelete and
 * deactivate run their loads and writes inside one transaction context. Rule violations are raised
 * as HTTP exceptions with a status code.
 */
extern alias aspnetcore;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.Linq;
using System.Net;
using aspnetcore::System.Web.Http;
using VelnoLin.Tools.Extensions.Query;
namespace VelnoLin.Data.DeviceManagement
{
    /// <summary>
    /// Service for managing devices.
    /// </summary>
    public partial class DeviceService : ApiController, IDeviceService, IDeviceServiceInternal
    {
        /// <inheritdoc />
        public ConstancyQualityCheckInfo AddConstancyQualityCheck(NewConstancyQualityCheckInfo constancyQualityCheck)
        {
            // A null, empty or whitespace-only description is rejected with 400, even though the
            // message refers to a name.
            if (string.IsNullOrWhiteSpace(constancyQualityCheck.Description))
                throw this.HttpException(HttpStatusCode.BadRequest, "Name must not be empty.");

            var acceptanceCheck = GetByGuid<QualityCheckSlimDto>(constancyQualityCheck.AcceptanceQualityCheck);

            // Constancy checks hang under an acceptance check, so any other kind of referenced
            // check is rejected with 417.
            if (!acceptanceCheck.IsAcceptance())
                throw this.HttpException(HttpStatusCode.ExpectationFailed, "The given quality check must be an acceptance check.");

            // The acceptance check's key becomes the parent key of the new constancy check.
            var dto = InfoToDtoExtensions.Map(constancyQualityCheck, acceptanceCheck.Key, null);
            var insertedInfo = _dataRepository.Insert(dto);

            // The cast assumes that mapping an inserted constancy DTO yields the constancy info
            // subtype.
            return (ConstancyQualityCheckInfo)insertedInfo.Map(MapContext.Start(_specializedRepository));
        }

        /// <inheritdoc />
        public AcceptanceQualityCheckInfo AddAcceptanceQualityCheck(NewAcceptanceQualityCheckInfo acceptanceQualityCheck)
        {
            if (string.IsNullOrWhiteSpace(acceptanceQualityCheck.Description))
                throw this.HttpException(HttpStatusCode.BadRequest, "Name must not be empty.");

            var hardwareSet = GetByGuid<HardwareSetSlimDto>(acceptanceQualityCheck.HardwareSet);

            var loadedComponents = _specializedRepository.LoadComponents(hardwareSet, true).ToList();

            // An acceptance check needs the hardware set to have components, so an empty component
            // list is rejected with 417 before anything is inserted.
            if (!loadedComponents.Any())
                throw this.HttpException(HttpStatusCode.ExpectationFailed, "Cannot add an acceptance test because the hardware set has no components associated.");

            var dto = InfoToDtoExtensions.Map(acceptanceQualityCheck, hardwareSet.Key, null);

            var result = _dataRepository.Insert(dto);

            return (AcceptanceQualityCheckInfo)result.Map(MapContext.Start(_specializedRepository));
        }

        /// <inheritdoc />
        public void UndeleteQualityCheck(Guid qualityCheck)
        {
            _dataRepository.InvokeInTransactionContext(() =>
            {
                var qualityCheckDto = GetByGuid<QualityCheckSlimDto>(qualityCheck);

                var hardwareSet = _specializedRepository.TryLoadHardwareSet(qualityCheckDto, true);

                // A missing hardware set does not block the undelete; only one that is present and
                // deleted does.
                if (hardwareSet is not null && hardwareSet.IsDeleted)
                {
                    throw this.HttpException(HttpStatusCode.ExpectationFailed, "Cannot undelete quality check set because the parent hardware set is deleted.");
                }

                // Only non-acceptance checks have a parent acceptance check, and that parent must
                // not be deleted; a null parent is allowed.
                if (!qualityCheckDto.IsAcceptance())
                {
                    var parent = _specializedRepository.TryLoadParent(qualityCheckDto, true);

                    if (parent != null && parent.IsDeleted)
                    {
                        throw this.HttpException(HttpStatusCode.ExpectationFailed, "Cannot undelete quality check set because the parent acceptance check is deleted.");
                    }
                }

                // This runs only after both parent checks pass, inside the same transaction
                // context.
                Undelete<QualityCheckSlimDto>(qualityCheck);
            });
        }

        /// <inheritdoc />
        public void DeactivateQualityCheckSet(Guid qualityCheck)
        {
            _dataRepository.InvokeInTransactionContext(() =>
            {
                // The check is marked deleted first, and the returned DTO drives the cascade to
                // its dependents, all in the same transaction context.
                var qualityCheckDto = Delete<QualityCheckSlimDto>(qualityCheck);

                DeleteCascaded(qualityCheckDto);
            });
        }

        /// <inheritdoc />
        public bool SearchForQualityCheckExists(IQueryList filter)
        {
            return _dataRepository.Any<QualityCheckSlimDto>(filter);
        }

        /// <inheritdoc />
        public DeviceInfo[] SearchForDevices(bool includeDeleted, AndQueryList filter)
        {
            // includeDeleted is applied during mapping of each found device, not in the repository
            // query.
            return _dataRepository.Search<DeviceSlimDto>(filter, 0, 0).Select(deviceDto => deviceDto.Map(MapContext.Start(_specializedRepository), includeDeleted)).ToArray();
        }

        /// <inheritdoc />
        public DeviceInfo AddMobileDevice(NewDeviceInfo device)
        {
            // A device with the same DeviceUid blocks the insert and returns status 300.
            if (TryFind<DeviceSlimDto>(false, new QueryToken(nameof(device.DeviceUid), device.DeviceUid)).Any())
            {
                throw this.HttpException(HttpStatusCode.MultipleChoices, $"A device with Uid '" + device.DeviceUid + "' is already present.");
            }

            var insertedInfo = _dataRepository.Insert(device.Map());
            return insertedInfo.Map(MapContext.Start(_specializedRepository));
        }
    }
}
