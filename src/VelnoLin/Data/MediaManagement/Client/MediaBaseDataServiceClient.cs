using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// The media data service of the server, reached over HTTP.
    /// </summary>
    public class MediaBaseDataServiceClient : DataServiceBaseClient<MediaBaseDto>, IMediaBaseDataService
    {
        public MediaBaseDataServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "mediabase")
        {
        }

        public Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken) =>
            InvokeAsync<IList<MediaBaseDto>>(nameof(SearchMediaBaseDtosAsync), cancellationToken, queryList, pageSize, pageIndex);

        public IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex) =>
            Invoke<IList<MediaBaseDto>>(nameof(SearchMediaBaseDtos), queryList, pageSize, pageIndex);

        public Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken) =>
            InvokeAsync<IList<MediaBaseDto>>(nameof(SearchMediaByOrderIdsAsync), cancellationToken, orderKeys);

        public IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys) =>
            Invoke<IList<MediaBaseDto>>(nameof(SearchMediaByOrderIds), orderKeys);

        public IList<MediaBaseDto> GetMediaBaseChildren(Guid parentGuid) =>
            Invoke<IList<MediaBaseDto>>(nameof(GetMediaBaseChildren), parentGuid);

        public IReadOnlyCollection<MediaBaseDto> GetTreeElementsForMedia(Guid rootNode) =>
            Invoke<IReadOnlyCollection<MediaBaseDto>>(nameof(GetTreeElementsForMedia), rootNode);

        public void ResetIsDeadlockedValue() =>
            Invoke(nameof(ResetIsDeadlockedValue));

        public Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken) =>
            InvokeAsync<int>(nameof(GetPatientMediaCountAsync), cancellationToken, patientId);

        public int GetPatientMediaCount(int patientId) =>
            Invoke<int>(nameof(GetPatientMediaCount), patientId);

        public Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken) =>
            InvokeAsync(nameof(AddDeletionTagAsync), cancellationToken, mediumId);

        public void AddDeletionTag(int mediumId, string stationId, int userId) =>
            Invoke(nameof(AddDeletionTag), mediumId, stationId, userId);

        public Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken) =>
            InvokeAsync(nameof(RemoveDeletionTagAsync), cancellationToken, mediumId);

        public void RemoveDeletionTag(int mediumId) =>
            Invoke(nameof(RemoveDeletionTag), mediumId);

        public Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) =>
            InvokeAsync(nameof(AddDeletionTagForPatientMediaAsync), cancellationToken, patientId);

        public void AddDeletionTagForPatientMedia(int patientId) =>
            Invoke(nameof(AddDeletionTagForPatientMedia), patientId);

        public Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) =>
            InvokeAsync(nameof(RemoveDeletionTagForPatientMediaAsync), cancellationToken, patientId);

        public void RemoveDeletionTagForPatientMedia(int patientId) =>
            Invoke(nameof(RemoveDeletionTagForPatientMedia), patientId);

        public Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default) =>
            InvokeAsync<bool>(nameof(DoesMediumExistAsync), cancellationToken, predicate);

        public bool DoesMediumExist(QueryList predicate) =>
            Invoke<bool>(nameof(DoesMediumExist), predicate);

        public Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default) =>
            InvokeAsync<IEnumerable<Guid>>(nameof(GetGuidsAsync), cancellationToken, predicate);

        public IEnumerable<Guid> GetGuids(QueryList predicate) =>
            Invoke<IEnumerable<Guid>>(nameof(GetGuids), predicate);

        public Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default) =>
            InvokeAsync<IEnumerable<int>>(nameof(GetIdsAsync), cancellationToken, predicate);

        public IEnumerable<int> GetIds(QueryList predicate) =>
            Invoke<IEnumerable<int>>(nameof(GetIds), predicate);

        public Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default) =>
            InvokeAsync<int?>(nameof(TryGetOrderIdByGuidAsync), cancellationToken, mediumGuid);

        public int? TryGetOrderIdByGuid(Guid mediumGuid) =>
            Invoke<int?>(nameof(TryGetOrderIdByGuid), mediumGuid);
    }
}
