/*
 * Implements the association operations of a device service as HTTP-facing methods: linking and
 * unlinking hardware components and hardware sets, attaching a quality check to the root of a
 * media tree, and listing quality checks. The mutating methods load DTOs by guid, call
 * AssertNotDeleted on them, check the current relationship state, then write. A failed check
 * surfaces as an HTTP exception rather than a return value. Lookups and link changes go through
 * the specialized repository, while the new quality check relationship is saved through the
 * general data repository.
 */
extern alias aspnetcore;
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions;
using aspnetcore::System.Web.Http;

namespace VelnoLin.Data.DeviceManagement
{
    public partial class DeviceService : ApiController, IDeviceServiceInternal, IDeviceService
    {
        #region Mutable Relationships: AssociateWith / RemoveAssociationBetween

        public void AssociateWith(Guid hardwareSet, Guid hardwareComponent)
        {
            var hardwareSetDto = GetByGuid<HardwareSetSlimDto>(hardwareSet);
            var hardwareComponentDto = GetByGuid<HardwareComponentSlimDto>(hardwareComponent);

            AssertNotDeleted(hardwareSetDto);
            AssertNotDeleted(hardwareComponentDto);

            // The existence check makes a repeated association fail with 412 Precondition Failed
            // instead of adding a second link; the check and the write are separate repository
            // calls.
            if (_specializedRepository.IsAssociatedWith(hardwareSetDto, hardwareComponentDto))
                throw this.HttpException(HttpStatusCode.PreconditionFailed,
                    "HardwareComponent with guid " + hardwareComponent + " is already associated with hardware set " +
                    hardwareSet + ".");

            _specializedRepository.AssociateWith(hardwareSetDto, hardwareComponentDto);
        }

        public void RemoveAssociationBetween(Guid hardwareSet, Guid hardwareComponent)
        {
            var hardwareSetDto = GetByGuid<HardwareSetSlimDto>(hardwareSet);
            var hardwareComponentDto = GetByGuid<HardwareComponentSlimDto>(hardwareComponent);

            AssertNotDeleted(hardwareSetDto);
            AssertNotDeleted(hardwareComponentDto);

            // Mirrors AssociateWith: removing a link that does not exist is reported as 412 rather
            // than ignored.
            if (!_specializedRepository.IsAssociatedWith(hardwareSetDto, hardwareComponentDto))
                throw this.HttpException(HttpStatusCode.PreconditionFailed,
                    "HardwareComponent with guid " + hardwareComponent + " was not associated with hardware set " +
                    hardwareSet + ".");

            _specializedRepository.RemoveAssociationBetween(hardwareSetDto, hardwareComponentDto);
        }

        #endregion

        #region QualityChecks

        #region Associations

        public void AssociateQualityCheckWith(Guid qualityCheck, Guid rootMedia)
        {
            var qualityCheckDto = GetByGuid<QualityCheckSlimDto>(qualityCheck);
            AssertNotDeleted(qualityCheckDto);

            // Only acceptance checks load their children here; if any child exists, the
            // association is refused with 417 Expectation Failed, while other checks skip this
            // lookup.
            if (qualityCheckDto.IsAcceptance() && _specializedRepository.LoadChildren(qualityCheckDto, true).Count > 0)
            {
                throw this.HttpException(HttpStatusCode.ExpectationFailed,
                    "Cannot associate media to quality check because it has already related constancy checks.");
            }

            var mediaDto = GetByGuid<MediaBaseSlimDto>(rootMedia);

            // Only a tree's root can carry a quality check: a node whose RootNode differs from its
            // own Guid is rejected.
            if (mediaDto.RootNode != mediaDto.Guid)
                throw this.HttpException(HttpStatusCode.ExpectationFailed,
                    $"The media {rootMedia} cannot be associated to a quality check because it is not the root node of the tree.");

            // SingleOrDefault throws if more than one relationship row exists for this media, so
            // the code relies on at most one check per media, which the guard below keeps for new
            // rows.
            var relationship = TryFind<MediaBaseQualityCheckRelationshipDto>(false,
                new QueryToken("MediaBaseId", mediaDto.Key)).SingleOrDefault();

            if (relationship != null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed,
                    $"The media {rootMedia} has already a quality check associated.");

            var rel = new MediaBaseQualityCheckRelationshipDto();
            rel.MediaBaseId = mediaDto.Key;
            rel.QualityCheckId = qualityCheckDto.Key;

            _dataRepository.Save(rel);
        }

        #endregion

        public QualityCheckInfo[] GetQualityChecks(bool includeDeleted)
        {
            // Each DTO is mapped with a fresh MapContext started on the specialized repository,
            // and includeDeleted is passed both to the query and to each mapping.
            return _specializedRepository.GetAll<QualityCheckSlimDto>(includeDeleted).Select(qualityCheckDto =>
            {
                return qualityCheckDto.Map(MapContext.Start(_specializedRepository), includeDeleted);
            }).ToArray();
        }

        public IEnumerable<QualityCheckSlimDto> GetAcceptanceQualityChecks(HardwareSetSlimDto hardwareSetDto,
            bool includeDeleted)
        {
            return _specializedRepository.LoadAcceptanceQualityChecks(hardwareSetDto, includeDeleted);
        }

        #endregion
    }
}
