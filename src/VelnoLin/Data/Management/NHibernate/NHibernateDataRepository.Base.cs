/*
 * Reads and writes DTOs through NHibernate. Writes, searches and named queries run through
 * InvokeInTransactionContextAsync, which opens one session and transaction per outermost call and
 * shares them, through an async-local context, with repository calls made inside its delegate.
 * Paged reads of types without child collections use a stateless session instead. Searches turn an
 * IQueryList tree into a DetachedCriteria of nested conjunctions and disjunctions, with dotted
 * keys as subqueries and ordering gathered from the whole tree. Synchronous members block on the
 * asynchronous ones through CallSynchronous, and bulk writes flush and clear the session in
 * batches of twenty.
 */
using NHibernate;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NHibernate.Criterion;
using NHibernate.Transform;
using System.Threading;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Data.Management.NHibernate
{
	public partial class NHibernateDataRepository
	{
		/// <summary>
		/// Target of AliasToBeanResultTransformer for the dictionary named queries, so those
		/// queries must alias their columns as ResultKey and ResultValue.
		/// </summary>
		private class ResultDictionary
		{
			public object ResultKey { get; set; }
			public object ResultValue { get; set; }
		}


		/// <summary>
		/// Target for single-column named queries; the column must be aliased as Value to be
		/// mapped.
		/// </summary>
		private class ResultValue<TResult> 
		{
			public TResult Value { get; set; }
		}

		/// <summary>
		/// Source of every session this repository opens, both transactional and stateless, and of
		/// the child-collection lookup that chooses between them.
		/// </summary>
		private readonly INHibernateSessionFactory _sessionFactory;

		/// <summary>
		/// The transaction context of the call whose delegate is running, if any: repository calls from within the
		/// delegate join it, so that the delegate's changes are committed or discarded together.
		/// </summary>
		private static readonly AsyncLocal<TransactionContext> _transactionContext = new AsyncLocal<TransactionContext>();
		/// <summary>
		/// Receives each exception caught in the session helpers before it is passed on to the
		/// caller.
		/// </summary>
		private readonly ILogger _logger;

		/// <summary>
		/// The logger is requested for the runtime type, so a derived repository logs under its own
		/// type.
		/// </summary>
		public NHibernateDataRepository(INHibernateSessionFactory sessionFactory, ILoggerService loggerService)
		{
			_sessionFactory = sessionFactory;
			_logger = loggerService.GetLogger(GetType());
		}

		/// <summary>
		/// Runs the delete in the caller's transaction context if one is active, otherwise in a new
		/// one that commits once the delete has completed.
		/// </summary>
		public async Task DeleteAsync<TDto>(TDto item, CancellationToken cancellationToken) where TDto : DtoBase
		{
			await InvokeInTransactionContextAsync(async session =>
			{
				await session.DeleteAsync(item, cancellationToken).ConfigureAwait(false);
				return Task.FromResult(true);
			}, cancellationToken);
		}

		/// <summary>
		/// The session kind depends on the mapping: types the factory reports as having child
		/// collections are read in a full transactional session, and all others are read in a
		/// stateless one.
		/// </summary>
		public async Task<List<TDto>> GetAllAsync<TDto>(int pageIndex, int pageSize, CancellationToken cancellationToken) where TDto : DtoBase
		{
			// Asked per call with the type's full name; nothing here caches the answer.
			var hasCollection = HasChildCollection<TDto>();

			if (!hasCollection)
			{
				// Stateless branch: it has no transaction and no entity tracking, and the session
				// is disposed when the read ends.
				return await InvokeInStatelessSessionContextAsync(async session =>
				{
					var criteria = session.CreateCriteria(typeof(TDto));
					return await DoGetAllAsync<TDto>(pageIndex, pageSize, criteria: criteria, cancellationToken);
				}, cancellationToken);
			}

			// Full-session branch, which also joins an outer transaction context when one is
			// active.
			return await InvokeInTransactionContextAsync(async session =>
			{
				var criteria = session.CreateCriteria(typeof(TDto));
				return await DoGetAllAsync<TDto>(pageIndex, pageSize, criteria: criteria, cancellationToken);
			}, cancellationToken);
		}

		/// <summary>
		/// With pageSize 0 or less no paging is applied and every row comes back; otherwise
		/// pageIndex 2 with pageSize 10 skips 20 rows and takes rows 20 to 29.
		/// </summary>
		private static async Task<List<TDto>> DoGetAllAsync<TDto>(int pageIndex, int pageSize, ICriteria criteria, CancellationToken cancellationToken) where TDto : DtoBase
		{
			if (pageSize > 0)
			{
				criteria.SetFirstResult(pageIndex * pageSize);
				criteria.SetMaxResults(pageSize);
			}

			// The result is copied into a List so the caller holds no NHibernate collection.
			return (await criteria.ListAsync<TDto>(cancellationToken).ConfigureAwait(false))?.ToList();
		}

		/// <summary>
		/// Save registers the new entity with the session; the item is returned as it stands once
		/// the delete-free write has run in its transaction.
		/// </summary>
		public async Task<TDto> InsertAsync<TDto>(TDto item, CancellationToken cancellationToken) where TDto : DtoBase
		{
			Assertion.NotNull(item, nameof(item));
			return await InvokeInTransactionContextAsync(async session =>
			{
				await session.SaveAsync(item, cancellationToken).ConfigureAwait(false);
				return item;
			}, cancellationToken);
		}

		public async Task<TDto> LoadAsync<TDto>(int key, CancellationToken cancellationToken) where TDto : DtoBase
		{
			return await InvokeInTransactionContextAsync(async session =>
			{
				return await session.LoadAsync<TDto>(key, cancellationToken);
			}, cancellationToken);
		}

		/// <summary>
		/// Chooses insert or update from the key alone, so a new DTO must carry key 0.
		/// </summary>
		public async Task<TDto> SaveAsync<TDto>(TDto item, CancellationToken cancellationToken = default) where TDto : DtoBase
		{
			Assertion.NotNull(item, nameof(item));
			// Key 0 goes to InsertAsync (Save); any other value goes to UpdateAsync (Merge), and
			// each runs its own transaction unless one is already active.
			return (item.Key == 0) ? await InsertAsync(item, cancellationToken) : await UpdateAsync(item, cancellationToken);
		}

		/// <summary>
		/// Search for a list of items in a data repository applying propertiesToFind over the search.
		/// </summary>
		/// <param name="propertiesToFind">The properties the search should be executed over.</param>
		/// <param name="pageSize">The page size.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <returns>A list of items of type TDto.</returns>
		public Task<IList<TDto>> SearchAsync<TDto>(IQueryList propertiesToFind, int pageSize, int pageIndex, CancellationToken cancellationToken) where TDto : DtoBase
		{
			// Builds the where clause from the query tree before paging and ordering are added to
			// it.
			var detachedCriteria = CreateDetachedCriteria<TDto>(propertiesToFind);

			if (pageSize > 0)
			{
				detachedCriteria.SetMaxResults(pageSize);
				detachedCriteria.SetFirstResult(pageIndex * pageSize);
			}

			// Collects order clauses from this list and its nested lists, parent first.
			var containedOrderBys = GetOrderByElement(propertiesToFind);

			// The clone takes the trimmed ordering, so the original criteria stays free of order
			// clauses in case the fallback below needs it.
			var detachedCriteriaUseLtrim = CriteriaTransformer.Clone(detachedCriteria);

			// Only the synchronous building of the ordering is covered here; GetCoalesceOrder runs
			// a query of its own while building, and a failure there falls through to the
			// untrimmed ordering.
			try
			{
				var primaryDetachedCriteria = GetOrderByCriteria<TDto>(containedOrderBys, detachedCriteria: detachedCriteriaUseLtrim, true);

				return GetElementsForDetachedCriteriaAsync<TDto>(primaryDetachedCriteria, cancellationToken);
			}
			catch (Exception)
			{
				// Fallback ordering: plain coalesce of the properties, without nullif or LTRIM.
				var primaryDetachedCriteria = GetOrderByCriteria<TDto>(containedOrderBys, detachedCriteria, useLtrim: false);
				return GetElementsForDetachedCriteriaAsync<TDto>(primaryDetachedCriteria, cancellationToken);
			}
		}

		/// <summary>
		/// pageSize and pageIndex do not affect the count; all rows matching the conditions are
		/// counted.
		/// </summary>
		public async Task<int> SearchCountAsync<TDto>(IQueryList propertiesToFind, int pageSize, int pageIndex, CancellationToken cancellationToken) where TDto : DtoBase
		{
			var primaryDetachedCriteria = CreateDetachedCriteria<TDto>(propertiesToFind);

			// The where clause is executed with a RowCount projection, so only the number is
			// fetched.
			return await GetElementCountForDetachedCriteriaAsync(primaryDetachedCriteria, cancellationToken);
		}

		/// <summary>
		/// Updates an existing item or creates it if it doesn't exist.
		/// </summary>
		/// <param name="item">The item to update/save.</param>
		public async Task<TDto> UpdateAsync<TDto>(TDto item, CancellationToken cancellationToken) where TDto : DtoBase
		{
			// Merge copies the item's state onto the persistent instance and returns that
			// instance, which is what the caller receives rather than the item passed in.
			Assertion.NotNull(item, nameof(item));
			return await InvokeInTransactionContextAsync(async (session) =>
			{
				return await session.MergeAsync(item, cancellationToken);
			}, cancellationToken);
		}

		/// <summary>
		/// Invokes a given action on the configured storage with transactional support.
		/// </summary>
		/// <param name="action">The action to perform.</param>
		public async Task InvokeInTransactionContextAsync(Func<Task> action, CancellationToken cancellationToken)
		{
			// The delegate takes no session; repository calls made inside it find the context set
			// by the generic overload and share its session and transaction.
			Assertion.NotNull(action, nameof(action));
			// A null result is returned to satisfy the generic overload; the commit or rollback
			// happens there once the action's task completes.
			await InvokeInTransactionContextAsync<object>(async session =>
			{
				await action.Invoke().ConfigureAwait(false);
				return null;
			}, cancellationToken);
		}

		/// <summary>
		/// The criteria is bound to the current session only at execution time, so the same
		/// DetachedCriteria can be built outside any session.
		/// </summary>
		internal async Task<int> GetElementCountForDetachedCriteriaAsync(DetachedCriteria detachedCriteria, CancellationToken cancellationToken)
		{
			return await InvokeInTransactionContextAsync(async session =>
			{
				return await detachedCriteria.GetExecutableCriteria(session)
					.SetProjection(Projections.RowCount())
						.UniqueResultAsync<int>(cancellationToken).ConfigureAwait(false);
			}, cancellationToken);
		}
		/// <summary>
		/// Runs the criteria as built, including any paging and order already added to it.
		/// </summary>
		internal async Task<IList<TDto>> GetElementsForDetachedCriteriaAsync<TDto>(DetachedCriteria detachedCriteria, CancellationToken cancellationToken)
		{
			return await InvokeInTransactionContextAsync(async session =>
			{
				return await detachedCriteria.GetExecutableCriteria(session).ListAsync<TDto>(cancellationToken);
			}, cancellationToken);
		}



		/// <summary>
		/// Opens a new session and transaction per call, unless the call runs within the delegate of another one,
		/// whose session and transaction it then uses. A successful action commits; any exception
		/// rolls back, is logged and is rethrown to the caller as a faulted task. The finally block
		/// rolls back a transaction that was neither committed nor rolled back, and the session is
		/// always closed.
		/// </summary>
		protected async Task<T> InvokeInTransactionContextAsync<T>(Func<ISession, Task<T>> action, CancellationToken cancellationToken)
		{
			// A context set by an outer call on the same async flow means this call is nested: it
			// runs on the outer session and leaves commit and rollback to the outer call.
			var outerContext = _transactionContext.Value;
			if (outerContext != null)
				return await action.Invoke(outerContext.Session).ConfigureAwait(false);

			// Outermost call: this method owns the new session and transaction and must close them
			// in the finally block.
			var session = _sessionFactory.GetNewSession();

			var transaction = session.BeginTransaction();
			// Setting the async-local value here lets it flow into the delegate and every await
			// inside it; the caller's own flow does not see the change once this async method
			// returns.
			_transactionContext.Value = new TransactionContext(session, transaction);
			try
			{
				// The task is kept so that its result can be read after the commit.
				var t = action.Invoke(session);

				await t.ConfigureAwait(false);

				// Commit happens only after the action's task has completed successfully.
				if (transaction != null && transaction.IsActive)
					await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);

				// The task has already completed by this point, so Result does not block.
				return t.Result;
			}
			catch (Exception exc)
			{
				if (transaction != null && transaction.IsActive)
					await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);

				// The exception is logged once here, after the rollback attempt.
				_logger.Log(exc);

				// Awaiting a faulted task rethrows the original exception, so the caller sees the
				// same exception type.
				return await Task.FromException<T>(exc);
			}
			finally
			{
				// Clearing the context here keeps a later call on this flow from joining a closed
				// session.
				_transactionContext.Value = null;
				// Covers a transaction that neither committed nor rolled back, for example one
				// that was no longer active when the commit was checked.
				if (transaction != null && !transaction.WasCommitted && !transaction.WasRolledBack)
					await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);

				session.Close();
			}
		}

		/// <summary>
		/// Runs a read on a stateless session of its own (no first-level cache, no change tracking); an exception is
		/// logged and rethrown to the caller, and the session is always closed.
		/// </summary>
		protected async Task<T> InvokeInStatelessSessionContextAsync<T>(Func<IStatelessSession, Task<T>> action, CancellationToken cancellationToken)
		{
			// The using block disposes the stateless session when the action ends, whether it
			// succeeded or threw.
			using (var session = _sessionFactory.GetNewStatelessSession())
			{
				try
				{
					return await action.Invoke(session).ConfigureAwait(false);
				}
				catch (Exception exc)
				{
					_logger.Log(exc);
					throw;
				}
			}
		}

		/// <summary>
		/// Insert a list of items into the data repository.
		/// </summary>
		/// <param name="items">The items to insert.</param>
		/// <returns>Return the list of inserted items.</returns>
		public IList<TDto> InsertAll<TDto>(IEnumerable<TDto> items) where TDto : DtoBase
		{
			// The items are materialized before the batch runs, and ToList forces the lazy batch
			// enumerator inside the transaction, before the session is closed.
			return InvokeInTransactionContext(session =>
			{
				// The second delegate argument is the session passed back by ProcessAsBatch; this
				// delegate uses the captured session instead.
				return ProcessAsBatch(items.ToArray(), (item, _) =>
				{
					session.Save(item);
					return item;
				}, session).ToList();
			});
		}

		/// <summary>
		/// Update a list of items into the data repository.
		/// </summary>
		/// <param name="items">The items to update.</param>
		/// <returns>Return the list of updated items.</returns>
		public IList<TDto> UpdateAll<TDto>(IEnumerable<TDto> items) where TDto : DtoBase
		{
			// Same batching as InsertAll, but Merge is used, so items not yet persisted are
			// inserted by Merge as well.
			return InvokeInTransactionContext(session =>
			{
				return ProcessAsBatch(items.ToArray(), (item, _) =>
				{
					session.Merge(item);
					return item;
				}, session).ToList();
			});
		}

		/// <summary>
		/// Save a list of items into the data repository.
		/// </summary>
		/// <param name="items">The items to save.</param>
		/// <returns>Return the list of saved items.</returns>
		public IList<TDto> SaveAll<TDto>(IEnumerable<TDto> items) where TDto : DtoBase
		{
			// A single pass over the input, so a lazy sequence is not enumerated twice by the two
			// filters.
			var itemsArray = items as TDto[] ?? items.ToArray();
			// Updates run first and inserts second, in separate transactions, and the result keeps
			// that grouping rather than the input order: keys 5, 0 and 7 come back as 5, 7 and
			// then the newly inserted item.
			return UpdateAll(itemsArray.Where(dto => dto.Key != 0)).Concat(InsertAll(itemsArray.Where(dto => dto.Key == 0))).ToList();
		}

		/// <summary>
		/// Rows are aggregated into a dictionary keyed by the string form of ResultKey, summing the
		/// integer values of each key.
		/// </summary>
		public Dictionary<string, int> SearchDictionaryWithNamedQueryString<TDto>(string queryName, IDictionary<string, object> parameterList = null, bool includeDeleted = false) where TDto : DtoBase
		{
			return InvokeInTransactionContext(session =>
			{
				// The deleted flags are bound here in addition to the caller's parameters.
				var query = GetNamedQuery(queryName, parameterList, includeDeleted, session);
				IList results = null;
				try
				{
					// A failure of the main query is not passed on; the query with the same name
					// plus the suffix WOT is tried instead.
					results = query.SetResultTransformer(new AliasToBeanResultTransformer(typeof(ResultDictionary))).List();
				}
				catch
				{
					// An exception from this second query is not caught here and propagates out of
					// the transaction, which then rolls back.
					query = GetNamedQuery($"{queryName}WOT", parameterList, includeDeleted, session);
					if (query != null)
						results = query.SetResultTransformer(new AliasToBeanResultTransformer(typeof(ResultDictionary))).List();
				}

				var resultDictionary = new Dictionary<string, int>();

				// Reached only if results stayed null, for example when the WOT query variant was
				// not returned.
				if (results == null)
					return resultDictionary;

				foreach (var result in results)
				{
					var dic = ((ResultDictionary)result);

					// A null key is stored under the empty string, so every null-key row lands in
					// one entry.
					if (dic.ResultKey == null)
						dic.ResultKey = string.Empty;

					// Rows whose value is not a boxed int are skipped entirely.
					if (dic.ResultValue is int)
					{
						var resultKey = dic.ResultKey.ToString();
						// Duplicate keys are summed: rows (A, 2) and (A, 3) give A = 5.
						if (resultDictionary.ContainsKey(resultKey))
							resultDictionary[resultKey] += (int)dic.ResultValue;
						else
							resultDictionary.Add(resultKey, (int)dic.ResultValue);
					}
				}
				return resultDictionary;
			});
		}


		/// <summary>
		/// Same aggregation as SearchDictionaryWithNamedQueryString but over string values, and
		/// without the WOT retry.
		/// </summary>
		public Dictionary<string, string> SearchStringDictionaryWithNamedQueryString<TDto>(string queryName, IDictionary<string, object> parameterList = null, bool includeDeleted = false) where TDto : DtoBase
		{
			return InvokeInTransactionContext(session =>
			{
				var query = GetNamedQuery(queryName, parameterList, includeDeleted, session);
				IList results;
				var resultDictionary = new Dictionary<string, string>();
				try
				{
					results = query.SetResultTransformer(new AliasToBeanResultTransformer(typeof(ResultDictionary))).List();
				}
				catch
				{
					// A failing query yields an empty dictionary instead of an exception.
					return resultDictionary;
				}

				if (results == null)
					return resultDictionary;

				foreach (var result in results)
				{
					var dic = ((ResultDictionary)result);

					if (dic.ResultKey == null)
						dic.ResultKey = string.Empty;

					if (dic.ResultValue is string)
					{
						var resultKey = dic.ResultKey.ToString();
						// Duplicate keys are joined with a pipe: rows (A, x) and (A, y) give A =
						// x|y.
						if (resultDictionary.ContainsKey(resultKey))
							resultDictionary[resultKey] += "|" + (string)dic.ResultValue;
						else
							resultDictionary.Add(resultKey, (string)dic.ResultValue);
					}
				}
				return resultDictionary;
			});
		}

		/// <summary>
		/// Rows are typed as TDto, so the named query must return that entity; the paging rule is
		/// the same as in GetAllAsync.
		/// </summary>
		public IList<TDto> SearchDtoListWithNamedQueryString<TDto>(string queryName, int pageSize, int pageIndex, IDictionary<string, object> parameterList = null, bool includeDeleted = false) where TDto : DtoBase
		{
			return InvokeInTransactionContext(session =>
			{
				var query = GetNamedQuery(queryName, parameterList, includeDeleted, session);
				// pageSize 0 or less returns all rows; pageIndex 3 with pageSize 25 starts at row
				// 75.
				if (pageSize > 0)
				{
					query.SetFirstResult(pageIndex * pageSize);
					query.SetMaxResults(pageSize);
				}

				return query.List<TDto>();
			});
		}

		/// <summary>
		/// Not limited to DTO types: each row's Value column is mapped into a holder and unwrapped.
		/// </summary>
		public IEnumerable<TResult> SearchListWithNamedQueryString<TResult>(string queryName, IDictionary<string, object> parameterList = null, bool includeDeleted = false)
		{
			return InvokeInTransactionContext(session =>
			{
				var query = GetNamedQuery(queryName, parameterList, includeDeleted, session);
				try
				{
					// List runs inside the session; the Select only unwraps values from the list
					// already fetched, so enumerating it later needs no session.
					return query.SetResultTransformer(new AliasToBeanResultTransformer(typeof(ResultValue<TResult>))).List<ResultValue<TResult>>().Select(value => value.Value);
				}
				catch
				{
					// Any failure, including a mapping failure, yields an empty list to the
					// caller.
					return new List<TResult>();
				}
			});
		}

		/// <summary>
		/// Search for a list of items in a data repository applying propertiesToFind over the search.
		/// </summary>
		public IList<TDto> Search<TDto>(IQueryList propertiesToFind, int pageSize, int pageIndex) where TDto : DtoBase
		{
			// Blocks the calling thread until SearchAsync completes, passing no cancellation.
			return AsyncExtensions.CallSynchronous<IQueryList, int, int, IList<TDto>>(SearchAsync<TDto>, propertiesToFind, pageSize, pageIndex, CancellationToken.None);
		}

		/// <summary>
		/// Gets the number of elements in the repository matching the input query list.
		/// </summary>
		public int SearchCount<TDto>(IQueryList propertiesToFind, int pageSize, int pageIndex) where TDto : DtoBase
		{
			return AsyncExtensions.CallSynchronous<IQueryList, int, int, int>(SearchCountAsync<TDto>, propertiesToFind, pageSize, pageIndex, CancellationToken.None);
		}

		/// <summary>
		/// Without conditions it checks whether the table has any row at all.
		/// </summary>
		public bool Any<TDto>(IQueryList conditions = null)
		{
			var detachedCriteria = conditions != null
				? CreateDetachedCriteria<TDto>(conditions)
				: DetachedCriteria.For<TDto>();

			// At most one row is requested, so the database can stop at the first match.
			detachedCriteria.SetMaxResults(1);

			// The constant projection yields true for a matching row and null when no row matches,
			// which is what the null check turns into the answer.
			return InvokeInTransactionContext(session => detachedCriteria.GetExecutableCriteria(session).SetProjection(Projections.Constant(true)).UniqueResult<bool?>() != null);
		}

		/// <summary>
		/// Restricted to DtoStandardBase types, since the projection reads a property named Guid.
		/// </summary>
		public IEnumerable<Guid> GetGuidList<TDto>(IQueryList conditions = null) where TDto : DtoStandardBase
		{
			var detachedCriteria = conditions != null
				? CreateDetachedCriteria<TDto>(conditions)
				: DetachedCriteria.For<TDto>();

			// Only the Guid column is selected, so no entities are loaded.
			return InvokeInTransactionContext(session => detachedCriteria.GetExecutableCriteria(session).SetProjection(Projections.Property("Guid")).List<Guid>());
		}

		/// <summary>
		/// Decides which session kind GetAllAsync uses for a type.
		/// </summary>
		internal bool HasChildCollection<TDto>()
		{
			return _sessionFactory.HasChildCollection(typeof(TDto).FullName);
		}

		/// <summary>
		/// The query's declared parameters must include isDeleted2 and isDeleted, because both are
		/// bound on every call.
		/// </summary>
		internal IQuery GetNamedQuery(string queryName, IDictionary<string, object> parameterList, bool includeDeleted, ISession session)
		{
			var query = GetNamedQueryRaw(queryName, parameterList, session);

			// isDeleted2 is always bound to false and isDeleted follows includeDeleted.
			query.SetBoolean("isDeleted2", false);
			query.SetBoolean("isDeleted", includeDeleted);

			return query;
		}
		/// <summary>
		/// Binds only the caller's parameters; GetNamedQuery adds the deleted flags on top.
		/// </summary>
		internal IQuery GetNamedQueryRaw(string queryName, IDictionary<string, object> parameterList, ISession session)
		{
			var query = session.GetNamedQuery(queryName);

			if (parameterList != null)
				foreach (var parameter in parameterList)
				{
					// A string is an IEnumerable of characters, so it is excluded here and bound
					// as a single value, while other sequences are bound as lists, as used by IN
					// clauses.
					if (parameter.Value is System.Collections.IEnumerable && !(parameter.Value is string))
						query.SetParameterList(parameter.Key, (System.Collections.IEnumerable)parameter.Value);
					else
						query.SetParameter(parameter.Key, parameter.Value);
				}

			return query;
		}

		/// <summary>
		/// The root junction comes from the top-level query type; a type other than And or Or gives
		/// null.
		/// </summary>
		internal DetachedCriteria CreateDetachedCriteria<TDto>(IQueryList propertiesToFind)
		{
			var detachedCriteria = DetachedCriteria.For(typeof(TDto));

			// Null is passed as the parent junction at the root of the tree.
			var junction = CreateJunction<TDto>(null, propertiesToFind);
			detachedCriteria.Add(junction);

			return detachedCriteria;
		}

		/// <summary>
		/// Adds the order clauses to the given criteria in list order, so earlier entries sort
		/// first.
		/// </summary>
		internal DetachedCriteria GetOrderByCriteria<TDto>(IList<OrderBy> containedOrderBys, DetachedCriteria detachedCriteria, bool useLtrim = true) where TDto : DtoBase
		{
			foreach (OrderBy orderBy in containedOrderBys)
			{
				// A coalesce ordering sorts by the first non-empty of several properties, combined
				// into one sort expression.
				if (orderBy.IsCoalesce)
				{
					var projection = GetCoalesceOrder<TDto>(useLtrim, orderBy);

					// The whole coalesced expression takes the direction of its first element; an
					// empty element list adds no order.
					var firstElement = orderBy.OrderByElements.FirstOrDefault();
					if (firstElement is not null)
					{
						var direction = firstElement.OrderDirection;
						if (direction == QueryOrderType.Ascending)
						{
							detachedCriteria.AddOrder(Order.Asc(projection));
						}

						if (direction == QueryOrderType.Descending)
						{
							detachedCriteria.AddOrder(Order.Desc(projection));
						}
					}
				}
				else
				{
					// Without coalesce each element adds its own order clause; a direction other
					// than ascending or descending adds nothing.
					foreach (var element in orderBy.OrderByElements)
					{
						if (element.OrderDirection == QueryOrderType.Ascending)
						{
							detachedCriteria.AddOrder(Order.Asc(element.PropertyName));
						}

						if (element.OrderDirection == QueryOrderType.Descending)
						{
							detachedCriteria.AddOrder(Order.Desc(element.PropertyName));
						}
					}
				}
			}

			return detachedCriteria;
		}

		/// <summary>
		/// Builds coalesce(LTRIM(coalesce(nullif(p1, ''), nullif(p2, ''), ...)), 'max') when
		/// trimming, or coalesce(coalesce(p1, p2, ...), 'max') when not.
		/// </summary>
		internal IProjection GetCoalesceOrder<TDto>(bool useLtrim, OrderBy orderBy) where TDto : DtoBase
		{
			IList<IProjection> coalescedProjections = new List<IProjection>();
			foreach (OrderByElement element in orderBy.OrderByElements)
			{
				// nullif turns an empty string into null, so coalesce moves on to the next
				// property rather than stopping at an empty one.
				if (useLtrim)
					coalescedProjections.Add(
						(Projections.SqlFunction("nullif", NHibernateUtil.String,
							Projections.Property(element.PropertyName), Projections.Constant(string.Empty, NHibernateUtil.String)))
					);
				else
					coalescedProjections.Add(Projections.Property(element.PropertyName));
			}

			IList<IProjection> projections = new List<IProjection>();
			// LTRIM removes leading spaces from the chosen value, so values padded on the left
			// sort by their text.
			if (useLtrim)
				projections.Add(Projections.SqlFunction("LTRIM", NHibernateUtil.String, Projections.SqlFunction("coalesce", NHibernateUtil.String, coalescedProjections.ToArray())));
			else
				projections.Add(Projections.SqlFunction("coalesce", NHibernateUtil.String, coalescedProjections.ToArray()));

			// Determine the maximum value of the projections:
			var projectionsObject = Projections.ProjectionList().Create();
			foreach (var item in projections)
			{
				projectionsObject.Add(item);
			}

			// Runs a query of its own, apart from the search, to find the largest value of the
			// coalesced expression over the whole table.
			var maxCriteria = DetachedCriteria.For(typeof(TDto));
			maxCriteria.SetProjection(Projections.Max(projectionsObject));

			// This executes synchronously in its own transaction context while the ordering is
			// being built; an exception here is what SearchAsync catches.
			var maxString = this.GetElementsForDetachedCriteria<string>(maxCriteria).FirstOrDefault();

			// Append the last character to the maximum value so the fallback sorts after every element.
			if (maxString.IsNotNullOrWhiteSpace())
				maxString += maxString[maxString.Length - 1];
			else
				maxString = "ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ"; // Fallback value when there are no elements.

			// The padded maximum, for example abcc for a largest value of abc, is the last
			// argument of coalesce, so rows whose properties are all null take it.
			projections.Add(Projections.Constant($"'{maxString}'", NHibernateUtil.String));

			// The outer coalesce picks the trimmed or plain value when present and the padded
			// maximum otherwise.
			return Projections.SqlFunction("coalesce", NHibernateUtil.String, projections.ToArray());
		}

		/// <summary>
		/// Recursive: nested query lists become nested junctions added inside the one built for
		/// their parent.
		/// </summary>
		internal Junction CreateJunction<TDto>(Junction junction, IQueryList propertiesToFind)
		{
			// An AndGroup builds a Conjunction and an OrGroup builds a Disjunction; any other
			// query type returns null.
			if (propertiesToFind.QueryType == QueryListType.And)
			{
				var conjunction = new Conjunction();

				// And group.
				foreach (var property in propertiesToFind.QueryElements)
				{
					// A dotted key such as Owner.Name is matched through a subquery on the Owner
					// property's type, with Descriptor of the outer entity required to be in the
					// subquery's ids.
					if (property.Key.Contains("."))
					{
						var subQuery = CreateSubQuery<TDto>(property);
						conjunction.Add(Subqueries.PropertyIn("Descriptor", subQuery));
					}
					else
					{
						var restriction = CreateRestriction(property);
						if (restriction != null)
							conjunction.Add(restriction);
					}
				}

				// Nested lists are appended after the list's own elements, and each keeps its own
				// And or Or type.
				if (propertiesToFind.SubQueryLists.Count > 0)
				{
					foreach (var subQueryList in propertiesToFind.SubQueryLists)
					{
						// A nested list of another query type would make CreateJunction return
						// null here.
						conjunction.Add(CreateJunction<TDto>(conjunction, subQueryList));
					}
				}

				return conjunction;

			}
			else if (propertiesToFind.QueryType == QueryListType.Or)
			{
				// Same handling as the And branch, with the parts combined by OR.
				var disjunction = new Disjunction();

				foreach (var property in propertiesToFind.QueryElements)
				{
					if (property.Key.Contains("."))
					{
						var subQuery = CreateSubQuery<TDto>(property);
						disjunction.Add(Subqueries.PropertyIn("Descriptor", subQuery));
					}
					else
					{
						var restriction = CreateRestriction(property);
						if (restriction != null)
							disjunction.Add(restriction);
					}
				}

				if (propertiesToFind.SubQueryLists.Count > 0)
				{
					foreach (var subQueryList in propertiesToFind.SubQueryLists)
					{
						disjunction.Add(CreateJunction<TDto>(disjunction, subQueryList));
					}
				}

				return disjunction;
			}

			return null;
		}

		internal IList<TDto> GetElementsForDetachedCriteria<TDto>(DetachedCriteria detachedCriteria)
		{
			return AsyncExtensions.CallSynchronous<DetachedCriteria, IList<TDto>>(GetElementsForDetachedCriteriaAsync<TDto>, detachedCriteria, CancellationToken.None);
		}

		internal int GetElementCountForDetachedCriteria(DetachedCriteria detachedCriteria) => AsyncExtensions.CallSynchronous<DetachedCriteria, int>(GetElementCountForDetachedCriteriaAsync, detachedCriteria, CancellationToken.None);

		/// <summary>
		/// The key must be exactly Property.SubProperty, and Property must be a public property of
		/// TDto.
		/// </summary>
		internal DetachedCriteria CreateSubQuery<TDto>(IQueryElement queryElement)
		{
			if (!queryElement.Key.Contains("."))
			{
				throw new FenterixInvalidDataException("Query element has no dot-separator.");
			}

			// Anything other than two parts throws, so A.B.C and a trailing dot such as A. both
			// fail.
			var propertyArray = queryElement.Key.Split('.').ToList();

			if (propertyArray.Count != 2 || string.IsNullOrEmpty(propertyArray.Last()))
			{
				throw new FenterixInvalidDataException("Query element split error.");
			}

			// The property's type becomes the entity the subquery is run against.
			var dtoPropertyInfo = typeof(TDto).GetProperty(propertyArray[0]);
			if (dtoPropertyInfo == null)
			{
				throw new FenterixMissingArgumentException("Property not found: " + propertyArray[0]);
			}

			// The subquery returns ids only, for the outer PropertyIn comparison.
			var subQuery = DetachedCriteria.For(dtoPropertyInfo.PropertyType);
			subQuery.SetProjection(Projections.Id());

			// The restriction is built from the part after the dot, with the element's value and
			// operator.
			var restriction = CreateRestriction(propertyArray[1], queryElement.Value, queryElement.Operator);
			return subQuery.Add(restriction);
		}

		/// <summary>
		/// Adds day matching for dates before falling back to the operator switch below.
		/// </summary>
		internal ICriterion CreateRestriction(IQueryElement queryElement)
		{
			Assertion.NotNull(queryElement, () => queryElement);

			// A date without a time of day compared for equality is turned into a range covering the whole day.
			if (queryElement.Value is DateTime && (queryElement.Operator == QueryOperator.Default || queryElement.Operator == QueryOperator.Eq))
			{
				var originalDateTime = (DateTime)queryElement.Value;
				// Only values at exactly midnight are widened; a value with a time of day is
				// compared as given.
				if (originalDateTime.TimeOfDay == TimeSpan.Zero)
				{
					var startDate = originalDateTime.Date;
					var endDate = originalDateTime.AddDays(1).Add(new TimeSpan(0, 0, 0, 0, -1)); // Midnight to right before next day.
					return Restrictions.Between(queryElement.Key, startDate, endDate);
				}
			}
			return CreateRestriction(queryElement.Key, queryElement.Value, queryElement.Operator);
		}

		/// <summary>
		/// A null return means no restriction; CreateJunction skips null restrictions.
		/// </summary>
		internal ICriterion CreateRestriction(string queryElementKey, object queryElementValue, QueryOperator queryOperator)
		{
			// A null value is matched with IS NULL, and with IS NOT NULL when the operator is
			// NotEq.
			if (queryElementValue == null)
				return (queryOperator == QueryOperator.NotEq) ? Restrictions.IsNotNull(queryElementKey) : Restrictions.IsNull(queryElementKey);

			switch (queryOperator)
			{
				case QueryOperator.Eq:
					return Restrictions.Eq(queryElementKey, queryElementValue);
				case QueryOperator.Like:
					return Restrictions.Like(queryElementKey, queryElementValue);
				case QueryOperator.In:
					return Restrictions.In(queryElementKey, queryElementValue as ICollection);
				case QueryOperator.NotEq:
					return Restrictions.Not(Restrictions.Eq(queryElementKey, queryElementValue));
				case QueryOperator.Lt:
					return Restrictions.Lt(queryElementKey, queryElementValue);
				case QueryOperator.Le:
					return Restrictions.Le(queryElementKey, queryElementValue);
				case QueryOperator.Gt:
					return Restrictions.Gt(queryElementKey, queryElementValue);
				case QueryOperator.Ge:
					return Restrictions.Ge(queryElementKey, queryElementValue);
				// The default operator adds no restriction unless the value is a midnight
				// DateTime, which the overload above has already widened.
				case QueryOperator.Default:
					return null;
			}
			return null;
		}

		/// <summary>
		/// Depth first, parent order first: the list's own order, then each sub-list's order, then
		/// the orders found deeper in that sub-list's children.
		/// </summary>
		internal IList<OrderBy> GetOrderByElement(IQueryList queryList)
		{
			// An empty result leaves the criteria unordered.
			IList<OrderBy> orderBys = new List<OrderBy>();
			if (queryList.QueryOrderDirection is not null)
				orderBys.Add(queryList.QueryOrderDirection);

			// Direct sub-lists are read here; their own children are handled by the recursive
			// call.
			foreach (var orderedQueryList in queryList.SubQueryLists)
			{
				if (orderedQueryList.QueryOrderDirection is not null)
					orderBys.Add(orderedQueryList.QueryOrderDirection);

				// Recursion adds each grandchild's own order and everything below it.
				if (!orderedQueryList.SubQueryLists.IsNullOrEmpty())
				{
					foreach (var subQueryList in orderedQueryList.SubQueryLists)
					{
						orderBys.AddRange(GetOrderByElement(subQueryList));
					}
				}
			}

			return orderBys;
		}

		/// <summary>
		/// Lazy: nothing runs until the result is enumerated, so the caller must enumerate inside
		/// the open session.
		/// </summary>
		private static IEnumerable<T> ProcessAsBatch<T>(IReadOnlyCollection<T> items, Func<T, ISession, T> function, object session)
		{
			// The session is passed as an object and cast here; anything other than an ISession
			// fails at this cast on the first enumeration.
			var actualSession = (ISession)session;

			var i = 0;
			for (; i < items.Count; i++)
			{
				// ElementAt on the array passed in by the callers indexes directly.
				var element = items.ElementAt(i);
				yield return function(element, actualSession);

				// Flush and Clear run after indexes 0, 20, 40 and so on, writing pending changes
				// and dropping tracked entities to keep the session small.
				if (i % 20 == 0)
				{
					actualSession.Flush();
					actualSession.Clear();
				}
			}

			// For 45 items the loop ends with i = 45, and 45 % 20 = 5, so the last batch is
			// flushed here.
			if (i % 20 != 0)
			{
				actualSession.Flush();
				actualSession.Clear();
			}
		}

		/// <summary>
		/// Runs the action on the thread pool inside a transaction context and blocks until it
		/// finishes; repository calls made inside the action join that context through the
		/// async-local value.
		/// </summary>
		public void InvokeInTransactionContext(Action action) => AsyncExtensions.CallSynchronous(cancellationToken => InvokeInTransactionContextAsync(() => Task.Run(action, cancellationToken), cancellationToken), CancellationToken.None);

		/// <summary>
		/// Invokes a given action on the configured storage with transactional support.
		/// </summary>
		/// <param name="action">The action to perform.</param>
		protected T InvokeInTransactionContext<T>(Func<ISession, T> action) => AsyncExtensions.CallSynchronous<T>(cancellationToken => InvokeInTransactionContextAsync<T>(session => Task.Run(() => action(session), cancellationToken), cancellationToken), default);
	}
}
