/*
 * Contract for read-modify-write sequences run inside a transaction scope. The methods take
 * delegates for separate stages: a retrieve function that reads through an IQueryable or an
 * IDbQueryProvider, a synchronous modification function, and hooks that run inside the transaction
 * with the entity and access to an IDbEntityManipulator for writes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Management.Contracts
{
        public interface IDbEntityScopedManipulator
        {
                /// <summary>
                /// The transaction hook receives a Func&lt;IDbEntityManipulator&gt; factory rather
                /// than an instance, whereas DeleteInTransactionScopeAsync's hook receives the
                /// manipulator directly.
                /// </summary>
                Task<TEntity> ModifyInTransactionScopeAsync<TEntity>(
                    Func<IQueryable<TEntity>, Task<TEntity>> retrieveAsyncFunc,
                    Func<TEntity, TEntity> modificationFunc,
                    Func<TEntity, Func<IDbEntityManipulator>, Task>
                        executeInTransactionAsyncFunc,
                    CancellationToken cancellationToken = default)
                    where TEntity : DtoBase;

                Task<T> ModifyMultipleInTransactionScopeAsync<T>(
                    Func<IDbQueryProvider, Task<T>> retrieveAsyncFunc,
                    Func<T, T> modificationFunc,
                    Func<T, Func<IDbEntityManipulator>, Task>
                        executeInTransactionAsyncFunc,
                    CancellationToken cancellationToken = default);

                /// <summary>
                /// This overload has no transaction hook, so only the retrieve and modification
                /// delegates are supplied.
                /// </summary>
                Task<T> ModifyMultipleInTransactionScopeAsync<T>(
                    Func<IDbQueryProvider, Task<T>> retrieveAsyncFunc,
                    Func<T, T> modificationFunc,
                    CancellationToken cancellationToken = default);

                /// <summary>
                /// There is no retrieve delegate here: the entity is passed in directly, the hook
                /// after saving receives two entities, and TEntity must be a DtoStandardBase.
                /// </summary>
                Task<TEntity> InsertOrUpdateInTransactionScopeAsync<TEntity>(
                    TEntity givenEntity,
                    Func<TEntity, Task> executeInTransactionBeforeSavingAsyncFunc,
                    Func<TEntity, TEntity, Task> executeInTransactionAfterSavingAsyncFunc,
                    CancellationToken cancellationToken = default)
                    where TEntity : DtoStandardBase;

                /// <summary>
                /// The identity type is generic and is handed to the retrieve delegate together
                /// with the query provider.
                /// </summary>
                Task DeleteInTransactionScopeAsync<TIdentity, T>(
                    TIdentity identity,
                    Func<TIdentity, IDbQueryProvider, Task<T>> retrieveAsyncFunc,
                    Func<T, IDbEntityManipulator, Task> executeInTransactionAsyncFunc,
                    CancellationToken cancellationToken = default);
        }
}
