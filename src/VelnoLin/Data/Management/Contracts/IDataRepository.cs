/*
 * Contract for generic DTO persistence: create, read, update and delete, paged listing, query-list
 * search with counts, named-query searches returning dictionaries, DTOs or other result types, and
 * running work inside a transaction. Every async operation has a synchronous twin with the same
 * parameters minus the token. The synchronous side also adds batch InsertAll, UpdateAll and
 * SaveAll, plus the named-query members.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.Management.Contracts
{
        public interface IDataRepository
        {
                Task DeleteAsync<TDto>(TDto item, CancellationToken cancellationToken) where TDto : DtoBase;

                /// <summary>
                /// Parameter order differs: GetAll takes pageIndex before pageSize, while Search
                /// and SearchCount take pageSize first; both are int, so swapped arguments still
                /// compile.
                /// </summary>
                Task<List<TDto>> GetAllAsync<TDto>(int pageIndex, int pageSize, CancellationToken cancellationToken) where TDto : DtoBase;

                Task<TDto> InsertAsync<TDto>(TDto item, CancellationToken cancellationToken) where TDto : DtoBase;

                Task<TDto> LoadAsync<TDto>(int key, CancellationToken cancellationToken) where TDto : DtoBase;

                Task<TDto> SaveAsync<TDto>(TDto item, CancellationToken cancellationToken) where TDto : DtoBase;

                Task<IList<TDto>> SearchAsync<TDto>(IQueryList propertiesToFind, int pageSize, int pageIndex, CancellationToken cancellationToken) where TDto : DtoBase;

                Task<int> SearchCountAsync<TDto>(IQueryList propertiesToFind, int pageSize, int pageIndex, CancellationToken cancellationToken) where TDto : DtoBase;

                /// <summary>
                /// The async form takes a Func&lt;Task&gt; so awaited work runs inside the
                /// transaction context; the synchronous InvokeInTransactionContext takes a plain
                /// Action.
                /// </summary>
                Task InvokeInTransactionContextAsync(Func<Task> action, CancellationToken cancellationToken);

                Task<TDto> UpdateAsync<TDto>(TDto item, CancellationToken cancellationToken) where TDto : DtoBase;

                TDto Load<TDto>(int key) where TDto : DtoBase;

                List<TDto> GetAll<TDto>(int pageIndex, int pageSize) where TDto : DtoBase;

                void Delete<TDto>(TDto item) where TDto : DtoBase;

                TDto Insert<TDto>(TDto item) where TDto : DtoBase;

                IList<TDto> InsertAll<TDto>(IEnumerable<TDto> items) where TDto : DtoBase;

                TDto Update<TDto>(TDto item) where TDto : DtoBase;

                IList<TDto> UpdateAll<TDto>(IEnumerable<TDto> items) where TDto : DtoBase;

                TDto Save<TDto>(TDto item) where TDto : DtoBase;

                IList<TDto> SaveAll<TDto>(IEnumerable<TDto> items) where TDto : DtoBase;

                /// <summary>
                /// The named-query lookups share an optional parameter dictionary that is null when
                /// omitted and an includeDeleted flag that defaults to false; this one maps string
                /// keys to int values, the string variant maps them to strings.
                /// </summary>
                Dictionary<string, int> SearchDictionaryWithNamedQueryString<TDto>(string queryName, IDictionary<string, object> parameterList = null, bool includeDeleted = false) where TDto : DtoBase;

                IList<TDto> Search<TDto>(IQueryList propertiesToFind, int pageSize, int pageIndex) where TDto : DtoBase;

                int SearchCount<TDto>(IQueryList propertiesToFind, int pageSize, int pageIndex) where TDto : DtoBase;

                void InvokeInTransactionContext(Action action);

                Dictionary<string, string> SearchStringDictionaryWithNamedQueryString<TDto>(string queryName, IDictionary<string, object> parameterList = null, bool includeDeleted = false) where TDto : DtoBase;

                /// <summary>
                /// Runs a named query that selects DTOs, paged like Search (a page size of 0 reads all).
                /// </summary>
                IList<TDto> SearchDtoListWithNamedQueryString<TDto>(string queryName, int pageSize, int pageIndex, IDictionary<string, object> parameterList = null, bool includeDeleted = false) where TDto : DtoBase;

                /// <summary>
                /// The result type is unconstrained, so a named query can project to non-DTO
                /// shapes, and there are no paging parameters, unlike the DTO-list variant.
                /// </summary>
                IEnumerable<TResult> SearchListWithNamedQueryString<TResult>(string queryName, IDictionary<string, object> parameterList = null, bool includeDeleted = false);

                /// <summary>
                /// Unlike the other DTO members, TDto here carries no DtoBase constraint.
                /// </summary>
                bool Any<TDto>(IQueryList conditions);

                /// <summary>
                /// Restricted to DtoStandardBase rather than DtoBase; conditions may be omitted and
                /// default to null.
                /// </summary>
                IEnumerable<Guid> GetGuidList<TDto>(IQueryList conditions = null) where TDto : DtoStandardBase;
        }
}
