/*
 * Generic base service for one DTO type on top of an IDataRepository. It wraps repository failures
 * in FenterixReadException or FenterixDeleteException, adds soft-delete filtering to queries, and
 * runs overridable hooks around save and delete. Key and paged reads go straight to the
 * repository. Guid lookups build an AND query and run through Search, which appends IsDeleted =
 * false unless deleted items are requested. Save and SaveAsync both end in DoSaveAsync, and the
 * sync path reaches it through AsyncExtensions.CallSynchronous. SaveContext carries the dto and
 * its original new-ness to the save hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.Services.Base
{
    /// <summary>
    /// Base data service operations
    /// </summary>
    public abstract class DataServiceBase<TDto> : IDataServiceBase<TDto> where TDto : DtoBase
    {
        #region private and protected props & methods

        /// <summary>
        /// Set once by the constructor and used by every operation through the DataRepository
        /// property.
        /// </summary>
        private readonly IDataRepository dataRepository;

        /// <summary>
        /// Exposed to subclasses so they can issue repository calls that the base methods do not
        /// cover.
        /// </summary>
        protected IDataRepository DataRepository => dataRepository;

        #endregion

        #region constructor

        protected DataServiceBase(IDataRepository dataRepository)
        {
            this.dataRepository = dataRepository;
        }

        #endregion

        #region methods for Dto

        #region GetByKey

        /// <summary>
        /// Gets item by its primary key
        /// </summary>
        /// <param name="key">Primary Key of the Item</param>
        /// <returns>Item if found; otherwise, null</returns>
        public virtual TDto GetByKey(int key)
        {
            // Any exception from the repository becomes a FenterixReadException with the original
            // as inner exception, so callers catch one type per operation.
            try
            {
                return DataRepository.Load<TDto>(key);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error getting item by key", ex);
            }
        }

        /// <summary>
        /// Gets item by its primary key
        /// </summary>
        /// <param name="key">Primary Key of the Item</param>
        /// <returns>Item if found; otherwise, null</returns>
        public async Task<TDto> GetByKeyAsync(int key, CancellationToken cancellationToken)
        {
            // Unlike GetByKey this method is not virtual, so overriding GetByKey in a subclass
            // does not change the async path.
            try
            {
                return await DataRepository.LoadAsync<TDto>(key, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error getting item by key", ex);
            }
        }

        #endregion

        #region GetAll

        /// <summary>
        /// Gets all items from database in a paginated manner
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>List of dto classes</returns>
        public virtual List<TDto> GetAll(int pageIndex, int pageSize)
        {
            try
            {
                // Paging values go to the repository unchecked, and unlike Search no IsDeleted
                // entry is added here.
                return DataRepository.GetAll<TDto>(pageIndex, pageSize);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error getting all items", ex);
            }
        }

        /// <summary>
        /// Gets all items from database in a paginated manner
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>List of dto classes</returns>
        public async Task<List<TDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
        {
            try
            {
                return await DataRepository.GetAllAsync<TDto>(pageIndex, pageSize, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error getting all items", ex);
            }
        }

        #endregion

        #region GetByGuid

        /// <summary>
        /// Gets a item by its guid
        /// </summary>
        /// <param name="guid">guid to search</param>
        /// <returns>found dto instance; otherwise, null</returns>
        public virtual TDto GetByGuid(Guid guid)
        {
            try
            {
                // The assertion sits inside the try, so an empty guid surfaces as a
                // FenterixReadException wrapping the assertion's exception.
                ArgumentAssert.NotEmptyGuid(guid, nameof(guid));

                var propertiesToFind = new AndQueryList();

                propertiesToFind.AddQueryEntry("Guid", guid);

                // Arguments are pageSize 5 and pageIndex 0, so at most five rows come back,
                // soft-deleted ones included. SingleOrDefault returns null for no match and throws
                // for two or more, and that exception is wrapped as well.
                return Search(propertiesToFind, 5, 0, true).SingleOrDefault();
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error getting item by guid", ex);
            }
        }

        /// <summary>
        /// Gets a item by its guid
        /// </summary>
        /// <param name="guid">guid to search</param>
        /// <returns>found dto instance; otherwise, null</returns>
        public virtual async Task<TDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken)
        {
            try
            {
                ArgumentAssert.NotEmptyGuid(guid, nameof(guid));

                var propertiesToFind = new AndQueryList();

                propertiesToFind.AddQueryEntry("Guid", guid);

                // Same query as GetByGuid. Here the await is parenthesised so SingleOrDefault
                // applies to the awaited list rather than to the Task.
                return (await SearchAsync(propertiesToFind, 5, 0, true, cancellationToken).ConfigureAwait(false)).SingleOrDefault();
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error getting item by guid", ex);
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes an instance of dto by the primary key
        /// </summary>
        /// <param name="key">Primary key of Dto item</param>
        public virtual void Delete(int key)
        {
            try
            {
                // The item is loaded first so both hooks receive the full dto rather than only the
                // key.
                var dto = DataRepository.Load<TDto>(key);

                // OnDeleting runs before the repository delete, so throwing from it stops the
                // delete. OnDeleted runs only after the delete returns, and a failure in either
                // hook is wrapped as FenterixDeleteException.
                OnDeleting(dto);

                DataRepository.Delete(dto);

                OnDeleted(dto);
            }
            catch (Exception ex)
            {
                throw new FenterixDeleteException("Error deleting item", ex);
            }
        }

        /// <summary>
        /// Deletes an instance of dto by the primary key
        /// </summary>
        /// <param name="key">Primary key of Dto item</param>
        public async Task DeleteAsync(int key, CancellationToken cancellationToken)
        {
            try
            {
                // Same load, hook and delete order as Delete, but this method is not virtual, so
                // an override of Delete does not affect it.
                var dto = await DataRepository.LoadAsync<TDto>(key, cancellationToken).ConfigureAwait(false);

                OnDeleting(dto);

                await DataRepository.DeleteAsync(dto, cancellationToken).ConfigureAwait(false);

                OnDeleted(dto);
            }
            catch (Exception ex)
            {
                throw new FenterixDeleteException("Error deleting item", ex);
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves the given item to the data source, returning it
        /// </summary>
        /// <param name="item">dto to be saved</param>
        public TDto Save(TDto item)
        {
            // Passes the virtual hooks as delegates; subclasses can call DoSave directly with
            // other hooks or none.
            return DoSave(item, OnSaving, OnSaved);
        }

        /// <summary>
        /// Saves the given item to the data source, returning it
        /// </summary>
        /// <param name="item">dto to be saved</param>
        public Task<TDto> SaveAsync(TDto item, CancellationToken cancellationToken)
        {
            // Unlike the read and delete methods, saving has no catch, so repository and hook
            // exceptions reach the caller as thrown.
            return DoSaveAsync(item, OnSaving, OnSaved, cancellationToken);
        }

        #endregion

        #region virtual methods

        /// <summary>
        /// Empty by default; both delete hooks receive the dto loaded by key.
        /// </summary>
        protected virtual void OnDeleting(TDto item) { }
        protected virtual void OnDeleted(TDto item) { }
        /// <summary>
        /// OnSaving gets a context holding the item before the repository call. OnSaved gets one
        /// holding the dto the repository returned.
        /// </summary>
        protected virtual void OnSaving(SaveContext<TDto> saveContext) { }
        protected virtual void OnSaved(SaveContext<TDto> saveContext) { }

        #endregion

        #region protected methods

        /// <summary>
        /// Blocks on DoSaveAsync with a default token, so a synchronous save cannot be cancelled.
        /// Because DoSaveAsync is virtual, an override also changes this path.
        /// </summary>
        protected TDto DoSave(TDto item, Action<SaveContext<TDto>> before = null, Action<SaveContext<TDto>> after = null)
        {
            return AsyncExtensions.CallSynchronous<TDto, Action<SaveContext<TDto>>, Action<SaveContext<TDto>>, TDto>(
                DoSaveAsync, item, before, after, default(CancellationToken));
        }

        protected virtual async Task<TDto> DoSaveAsync(
            TDto item, 
            Action<SaveContext<TDto>> before = null, 
            Action<SaveContext<TDto>> after = null,
            CancellationToken cancellationToken = default)
        {
            // IsNew is read before the save and put into both contexts. That way the after hook
            // learns whether the item was new when the save began, whatever the returned dto
            // reports.
            var isNew = item.IsNew;
            var saveContext = new SaveContext<TDto>(item, isNew);

            before?.Invoke(saveContext);

            // SaveContext exposes its dto read-only, so a before hook can change the item's
            // properties but cannot replace the item being saved.
            var dto = await DataRepository.SaveAsync(saveContext.Dto, cancellationToken)
                .ConfigureAwait(false);

            // A fresh context is needed because SaveContext fields are readonly; the after hook
            // sees the repository's returned dto with the earlier IsNew value.
            saveContext = new SaveContext<TDto>(dto, isNew);

            after?.Invoke(saveContext);

            return dto;
        }

        /// <summary>
        /// Search items from data source
        /// </summary>
        protected Task<IList<TDto>> SearchAsync(
            QueryList propertiesToFind,
            int pageSize,
            int pageIndex,
            bool includeDeleted,
            CancellationToken cancellationToken)
        {
            // asserts
            Assertion.NotNull(propertiesToFind, nameof(propertiesToFind));
            // Both asserts run before any query and outside any try, so a negative page index or
            // size throws unwrapped; a page size of zero is accepted.
            ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), $"Invalid page index");
            ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof(pageSize), $"Invalid page size");

            var propertiesToSearch = propertiesToFind;

            //filter deleted entities
            if (!includeDeleted)
            {
                // The OR check and the IsDeleted entry below are repeated in Search, SearchCount,
                // SearchCountAsync and Any.
                var queryType = propertiesToFind.QueryType;

                // An OR list is nested inside a new AND list, so the deleted filter constrains the
                // whole group. For example, A OR B becomes AND{ (A OR B), IsDeleted = false };
                // appending to the OR list itself would only add IsDeleted = false as one more
                // alternative.
                if (queryType == QueryListType.Or)
                {
                    propertiesToSearch = new AndQueryList();
                    propertiesToSearch.AddSubQueryList(propertiesToFind);
                }

                // For an AND list this entry is added to the caller's own list object, so that
                // list keeps the filter afterwards.
                propertiesToSearch.AddQueryEntry("IsDeleted", false);
            }

            // No catch here; errors are wrapped only when the caller wraps them.
            return DataRepository.SearchAsync<TDto>(propertiesToSearch, pageSize, pageIndex, cancellationToken);
        }

        /// <summary>
        /// Counts items from data source
        /// </summary>
        protected async Task<int> SearchCountAsync(QueryList propertiesToFind, bool includeDeleted, CancellationToken cancellationToken)
        {
            try
            {
                var queryList = propertiesToFind;

                //filter deleted entities
                if (!includeDeleted)
                {
                    if (propertiesToFind.QueryType == QueryListType.Or)
                    {
                        queryList = new AndQueryList();

                        queryList.AddSubQueryList(propertiesToFind);
                    }

                    queryList.AddQueryEntry("IsDeleted", false);
                }

                // Zeros are passed for page size and index.
                return await DataRepository.SearchCountAsync<TDto>(queryList, 0, 0, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error searching count", ex);
            }
        }

        /// <summary>
        /// The named-query methods pass includeDeleted to the repository instead of adding an
        /// IsDeleted entry themselves, and wrap failures as FenterixReadException.
        /// </summary>
        protected Dictionary<string, int> SearchDictionaryWithNamedQueryString(string queryName, IDictionary<string, object> parameterList = null, bool includeDeleted = false)
        {
            try
            {
                return DataRepository.SearchDictionaryWithNamedQueryString<TDto>(queryName, parameterList, includeDeleted);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error searching items", ex);
            }
        }

        protected IList<TDto> SearchDtoListWithNamedQueryString(string queryName, int pageSize, int pageIndex, IDictionary<string, object> parameterList = null, bool includeDeleted = false)
        {
            try
            {
                return DataRepository.SearchDtoListWithNamedQueryString<TDto>(queryName, pageSize, pageIndex, parameterList, includeDeleted);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error searching items", ex);
            }
        }

        protected Dictionary<string, string> SearchStringDictionaryWithNamedQueryString(string queryName, IDictionary<string, object> parameterList = null, bool includeDeleted = false)
        {
            try
            {
                return DataRepository.SearchStringDictionaryWithNamedQueryString<TDto>(queryName, parameterList, includeDeleted);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error searching items", ex);
            }
        }

        /// <summary>
        /// Returns the number of elements which match the given properties criteria
        /// </summary>
        /// <param name="propertiesToFind">Properties to search</param>
        /// <returns>number of elements found</returns>
        protected int SearchCount(QueryList propertiesToFind, bool includeDeleted = false)
        {
            try
            {
                var queryList = propertiesToFind;

                //filter deleted entities
                if (!includeDeleted)
                {
                    if (propertiesToFind.QueryType == QueryListType.Or)
                    {
                        queryList = new AndQueryList();

                        queryList.AddSubQueryList(propertiesToFind);
                    }

                    queryList.AddQueryEntry("IsDeleted", false);
                }

                return DataRepository.SearchCount<TDto>(queryList, 0, 0);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error searching count", ex);
            }
        }

        /// <summary>
        /// With null conditions and includeDeleted false, a new list holding only IsDeleted = false
        /// is built, so the result says whether any non-deleted item exists. With includeDeleted
        /// true, null conditions reach the repository as null.
        /// </summary>
        protected bool Any(QueryList conditions = null, bool includeDeleted = false)
        {
            try
            {
                var queryList = conditions;

                if (!includeDeleted)
                {
                    if (conditions == null)
                    {
                        queryList = new AndQueryList();
                    }
                    else if (queryList.QueryType == QueryListType.Or)
                    {
                        queryList = new AndQueryList();
                        queryList.AddSubQueryList(conditions);
                    }

                    queryList.AddQueryEntry("IsDeleted", false);
                }

                return DataRepository.Any<TDto>(queryList);
            }
            catch (Exception ex)
            {
                throw new FenterixReadException("Error searching any", ex);
            }
        }

        /// <summary>
        /// Synchronous counterpart of SearchAsync with the same asserts and deleted filter. It has
        /// no catch of its own; GetByGuid calls it inside its try, so there failures are wrapped.
        /// </summary>
        protected IList<TDto> Search(QueryList propertiesToFind, int pageSize, int pageIndex, bool includeDeleted = false)
        {
            // asserts
            Assertion.NotNull(propertiesToFind, nameof(propertiesToFind));
            ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), $"Invalid page index");
            ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof(pageSize), $"Invalid page size");

            var propertiesToSearch = propertiesToFind;

            //filter deleted entities
            if (!includeDeleted)
            {
                if (propertiesToFind.QueryType == QueryListType.Or)
                {
                    propertiesToSearch = new AndQueryList();
                    propertiesToSearch.AddSubQueryList(propertiesToFind);
                }

                propertiesToSearch.AddQueryEntry("IsDeleted", false);
            }

            return DataRepository.Search<TDto>(propertiesToSearch, pageSize, pageIndex);
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Immutable pair of a dto and whether it was new when its save started, handed to the OnSaving
    /// and OnSaved hooks.
    /// </summary>
    public class SaveContext<TDto>
    {
        private readonly TDto dto;
        private readonly bool isNew;

        public SaveContext(TDto dto, bool isNew)
        {
            this.dto = dto;
            this.isNew = isNew;
        }

        public TDto Dto => dto;
        public bool IsNew => isNew;
    }
}
