/*
 * Declares the data access operations on media records, most as an async member taking a
 * cancellation token paired with a synchronous one. Searches take the concrete QueryList type plus
 * page size and index, and the extension methods in MediaBaseDataServiceExtensions build
 * AndQueryList or OrQueryList instances and route them through these members. Besides searching,
 * it counts a patient's media, sets and clears deletion tags per medium or per patient, and
 * resolves existence, ids, guids and order ids from queries.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Adds media-specific members to the generic IDataServiceBase contract for MediaBaseDto.
    /// </summary>
    public interface IMediaBaseDataService : IDataServiceBase<MediaBaseDto>
    {
        /// <summary>
        /// Takes QueryList rather than IQueryList, so callers holding an IQueryList go through
        /// SearchMediaBaseAsync, which casts and checks it first.
        /// </summary>
        Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, 
            CancellationToken cancellationToken);

        IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex);

        Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken);
        IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys);

        /// <summary>
        /// The media whose parent is the given medium.
        /// </summary>
        IList<MediaBaseDto> GetMediaBaseChildren(Guid parentGuid);

        /// <summary>
        /// The media below the given root medium (their root node is it), without the root itself.
        /// </summary>
        IReadOnlyCollection<MediaBaseDto> GetTreeElementsForMedia(Guid rootNode);

        /// <summary>
        /// Clears the mark that the last database access ended in a deadlock.
        /// </summary>
        void ResetIsDeadlockedValue();

        Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken);

        int GetPatientMediaCount(int patientId);

        /// <summary>
        /// The async variant takes only the medium id, while the synchronous AddDeletionTag below
        /// also takes a station id and a user id, so the two are not interchangeable.
        /// </summary>
        Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken);

        void AddDeletionTag(int mediumId, string stationId, int userId);

        Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken);

        void RemoveDeletionTag(int mediumId);

        Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken);

        void AddDeletionTagForPatientMedia(int patientId);

        Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken);

        void RemoveDeletionTagForPatientMedia(int patientId);

        Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default);
        bool DoesMediumExist(QueryList predicate);

        Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default);
        IEnumerable<Guid> GetGuids(QueryList predicate);

        Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default);
        IEnumerable<int> GetIds(QueryList predicate);

        Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default);

        int? TryGetOrderIdByGuid(Guid mediumGuid);
    }
}
