/*
 * Builds media summary sets from several kinds of input: a patient model, a patient Guid, one or
 * many media Guids, or media DTO entities. Every form except the async Guid-list one is marked
 * Pure. The async patient-model overload needs an explicit CancellationToken, while the async
 * Guid-list overload defaults it.
 */
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    public interface IMediaSummaryGateway
    {
        Task<IMediaSummarySet> GetSummarySetAsync(IEnumerable<System.Guid> guids, CancellationToken cancellationToken = default);

        [Pure]
        IMediaSummarySet GetSummarySet([NotNull] IPatientModel patientModel);

        [Pure]
        Task<IMediaSummarySet> GetSummarySetAsync(IPatientModel patientModel,
                                                  CancellationToken cancellationToken);

        [Pure]
        IMediaSummarySet GetSummarySetByPatientGuid(System.Guid patient);

        [Pure]
        IMediaSummarySet GetSummarySet(IEnumerable<System.Guid> guids);

        [Pure]
        IMediaSummarySet GetSummarySet(System.Guid guid);

        [Pure]
        IMediaSummarySet GetSummarySet(IEnumerable<MediaBaseDto> mediaEntities);
    }
}
