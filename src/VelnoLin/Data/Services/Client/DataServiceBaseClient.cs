using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.Services.Client
{
    /// <summary>
    /// The client of a data service of one kind of entity: the calls of <see cref="IDataServiceBase{TDto}"/>, posted to
    /// the service's controller on the server.
    /// </summary>
    public abstract class DataServiceBaseClient<TDto> : DataServiceClientBase, IDataServiceBase<TDto>
        where TDto : DtoBase
    {
        protected DataServiceBaseClient(HttpClient httpClient, ISerializer serializer, string service)
            : base(httpClient, serializer, service)
        {
        }

        public Task<List<TDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) =>
            InvokeAsync<List<TDto>>(nameof(GetAllAsync), cancellationToken, pageIndex, pageSize);

        public Task<TDto> GetByKeyAsync(int key, CancellationToken cancellationToken) =>
            InvokeAsync<TDto>(nameof(GetByKeyAsync), cancellationToken, key);

        public Task<TDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) =>
            InvokeAsync<TDto>(nameof(GetByGuidAsync), cancellationToken, guid);

        public Task DeleteAsync(int key, CancellationToken cancellationToken) =>
            InvokeAsync(nameof(DeleteAsync), cancellationToken, key);

        public Task<TDto> SaveAsync(TDto item, CancellationToken cancellationToken) =>
            InvokeAsync<TDto>(nameof(SaveAsync), cancellationToken, item);

        public List<TDto> GetAll(int pageIndex = 0, int pageSize = 0) =>
            Invoke<List<TDto>>(nameof(GetAll), pageIndex, pageSize);

        public TDto GetByKey(int key) =>
            Invoke<TDto>(nameof(GetByKey), key);

        public TDto GetByGuid(Guid guid) =>
            Invoke<TDto>(nameof(GetByGuid), guid);

        public void Delete(int key) =>
            Invoke(nameof(Delete), key);

        public TDto Save(TDto item) =>
            Invoke<TDto>(nameof(Save), item);
    }
}
