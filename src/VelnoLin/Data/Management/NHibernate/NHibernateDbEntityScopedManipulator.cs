/*
 * Runs read-modify-write units of work against NHibernate, each in a new session that is disposed
 * when the call ends. Caller-supplied delegates do the reading, the in-memory change and any extra
 * writes, while the class supplies the session, a ReadCommitted transaction, flushing and commit.
 * In all but the insert-or-update method, a failure inside the transaction is logged, rolled back
 * and rethrown. The two-delegate modify overloads and the delete method read before the
 * transaction begins, so only the later writes run inside it; the single-delegate overload and
 * insert-or-update read inside the transaction. Instances keep no per-call state, so concurrent
 * calls each work in a separate session.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Data.Management.NHibernate
{
    /// <inheritdoc />
    public class NHibernateDbEntityScopedManipulator : IDbEntityScopedManipulator
    {
        /// <summary>
        /// Obtained for the runtime type via GetType, so a subclass logs under its own type rather
        /// than this one.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Source of a fresh session for every call; no session outlives the method that opened it.
        /// </summary>
        private readonly INHibernateSessionFactory _sessionFactory;

        ///<summary>Constructor for DI.</summary>
        public NHibernateDbEntityScopedManipulator(ILoggerService loggerService, INHibernateSessionFactory sessionFactory)
        {
            // Both dependencies are checked before either is stored, so a null fails at
            // construction rather than at the first call.
            Assertion.NotNull(loggerService, nameof(loggerService));
            Assertion.NotNull(sessionFactory, nameof(sessionFactory));
            _sessionFactory = sessionFactory;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <inheritdoc />
        public async Task<TEntity> ModifyInTransactionScopeAsync<TEntity>(
            Func<IQueryable<TEntity>, Task<TEntity>> retrieveAsyncFunc, Func<TEntity, TEntity> modificationFunc,
            Func<TEntity, Func<IDbEntityManipulator>, Task> executeInTransactionAsyncFunc,
            CancellationToken cancellationToken = default) where TEntity : DtoBase
        {
            var sessionManipulator = this; // Compiler issue.
            // Declared outside the try so that the outer finally can dispose it; it stays null if
            // GetNewSession throws, which the null-conditional dispose allows for.
            ISession session = default;

            try
            {
                session = _sessionFactory.GetNewSession();
                // The query and the modification run before any transaction starts, so the read is
                // not part of the unit that commits; the caller's token is not passed to these
                // delegates.
                var entity = await retrieveAsyncFunc(session.Query<TEntity>()).ConfigureAwait(false);
                var modifiedEntity = modificationFunc(entity);

                var transaction = session.BeginTransaction(IsolationLevel.ReadCommitted);
                try
                {
                    // The callback gets a factory rather than a manipulator; each call builds a
                    // new NHibernateDbEntityManipulator over this same session, so its writes join
                    // this transaction.
                    await executeInTransactionAsyncFunc(modifiedEntity, () => new NHibernateDbEntityManipulator(session))
                        .ConfigureAwait(false);
                    // Flushing sends pending changes as SQL inside the transaction, including
                    // those the modification made to entities loaded through this session, before
                    // the commit makes them durable.
                    await session.FlushAsync(cancellationToken).ConfigureAwait(false);
                    await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);

                    return modifiedEntity;
                }
                catch (Exception exception)
                {
                    // Only failures inside the transaction reach here; an exception from the read
                    // or the modification propagates unlogged, since no transaction is open yet.
                    sessionManipulator._logger.Error("Error during modifying in transaction", exception);
                    await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);
                    // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, and
                    // because control leaves here, the finally blocks still dispose the
                    // transaction and then the session.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                finally
                {
                    transaction?.Dispose();
                }
            }
            finally
            {
                session?.Dispose();
            }

            // Never reached, since the rethrow above does not return; the line only gives every
            // path a value.
            return null;
        }

        /// <inheritdoc />
        public async Task<T> ModifyMultipleInTransactionScopeAsync<T>(
            Func<IDbQueryProvider, Task<T>> retrieveAsyncFunc, Func<T, T> modificationFunc,
            Func<T, Func<IDbEntityManipulator>, Task> executeInTransactionDelegate,
            CancellationToken cancellationToken = default)
        {
            var sessionManipulator = this; // Compiler issue.
            ISession session = default;

            try
            {
                session = _sessionFactory.GetNewSession();
                // Instead of a single IQueryable, the callback gets a query provider bound to this
                // session, so it can read several entity types and build any T from them.
                var entity = await retrieveAsyncFunc(new NHibernateContextualDbQueryableProvider(session))
                    .ConfigureAwait(false);
                var modifiedEntity = modificationFunc(entity);

                var transaction = session.BeginTransaction(IsolationLevel.ReadCommitted);
                try
                {
                    // As in the single-entity overload, every call of the factory yields a new
                    // manipulator on the same session and transaction.
                    await executeInTransactionDelegate(modifiedEntity,
                        () => new NHibernateDbEntityManipulator(session)).ConfigureAwait(false);
                    await session.FlushAsync(cancellationToken).ConfigureAwait(false);
                    await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);

                    return modifiedEntity;
                }
                catch (Exception exception)
                {
                    sessionManipulator._logger.Error("Error during modifying in transaction", exception);
                    await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                finally
                {
                    transaction?.Dispose();
                }
            }
            finally
            {
                session?.Dispose();
            }

            // Never reached for the same reason as in the single-entity overload; it yields
            // default(T) only to satisfy the return type.
            return default;
        }

        /// <inheritdoc />
        public async Task<T> ModifyMultipleInTransactionScopeAsync<T>(Func<IDbQueryProvider, Task<T>> retrieveAsyncFunc,
            Func<T, T> modificationFunc, CancellationToken cancellationToken = default)
        {
            var sessionManipulator = this; // Compiler issue.
            ISession session = default;

            try
            {
                session = _sessionFactory.GetNewSession();
                // Here the transaction opens before the read, so the read, the modification and
                // the flush form one ReadCommitted unit.
                var transaction = session.BeginTransaction(IsolationLevel.ReadCommitted);
                try
                {
                    var entity = await retrieveAsyncFunc(new NHibernateContextualDbQueryableProvider(session))
                        .ConfigureAwait(false);
                    var modifiedEntity = modificationFunc(entity);

                    // Only flush and commit are wrapped: an exception from the read or the
                    // modification skips logging and rollback and leaves the transaction to be
                    // disposed uncommitted.
                    try
                    {
                        await session.FlushAsync(cancellationToken).ConfigureAwait(false);
                        await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception exception)
                    {
                        sessionManipulator._logger.Error("Error during modifying in transaction", exception);
                        await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // Also the syntactic end of the catch path above, which spares the method a
                    // trailing return; at run time that path has already thrown.
                    return modifiedEntity;
                }
                finally
                {
                    transaction?.Dispose();
                }
            }
            finally
            {
                session?.Dispose();
            }
        }

        /// <inheritdoc />
        public async Task<TEntity> InsertOrUpdateInTransactionScopeAsync<TEntity>(TEntity givenEntity,
            Func<TEntity, Task> executeInTransactionBeforeSavingAsyncFunc,
            Func<TEntity, TEntity, Task> executeInTransactionAfterSavingAsyncFunc,
            CancellationToken cancellationToken = default) where TEntity : DtoStandardBase
        {
            // This method runs in a transaction that disposal rolls back unless it was committed;
            // errors are neither logged nor caught, only passed on.
            ISession session = default;
            // Declared up front so that the finally can dispose both, the transaction before the
            // session that owns it.
            ITransaction transaction = default;

            try
            {
                session = _sessionFactory.GetNewSession();
                transaction = session.BeginTransaction(IsolationLevel.ReadCommitted);
                // Matching is by Guid alone; SingleOrDefaultAsync yields null when no row matches
                // and throws if two stored rows share the Guid. The query observes the helper's
                // token, so on a closed session it is cancelled rather than run.
                var entity = await session.Query<TEntity>().Where(e => e.Guid == givenEntity.Guid)
                    .SingleOrDefaultAsync(session.GetManipulationCancellationToken(cancellationToken))
                    .ConfigureAwait(false);

                if (entity is null)
                {
                    // Runs only on the insert path and before the before-saving hook, so the hook
                    // sees the given entity after this initialisation.
                    givenEntity.InitializeUnknownEntityProperties();

                    await executeInTransactionBeforeSavingAsyncFunc(givenEntity).ConfigureAwait(false);

                    // SaveAsync attaches the given instance itself to the session, so the object
                    // returned below is the one the caller passed in.
                    await session.SaveAsync(givenEntity, session.GetManipulationCancellationToken(cancellationToken))
                        .ConfigureAwait(false);
                    // Flushing before the after-saving hook sends the INSERT first, so the hook's
                    // own queries in this transaction see the new row; the second flush then
                    // writes whatever the hook changed.
                    await session.FlushAsync(cancellationToken).ConfigureAwait(false);

                    // The second argument is null here and on the update path alike.
                    await executeInTransactionAfterSavingAsyncFunc(givenEntity, null).ConfigureAwait(false);

                    await session.FlushAsync(cancellationToken).ConfigureAwait(false);
                    await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                    return givenEntity;
                }

                // The before-saving hook sees the stored record as it is, so that it can compare it with the given one;
                // then the stored record takes values from the given one; the given instance is not attached, and the
                // stored one is returned.
                await executeInTransactionBeforeSavingAsyncFunc(entity).ConfigureAwait(false);

                entity.UpdateEntityProperties(givenEntity);

                // The stored entity is already attached to this session, so the update and the two
                // flushes write through it, mirroring the insert path.
                await session.UpdateAsync(entity, session.GetManipulationCancellationToken(cancellationToken))
                    .ConfigureAwait(false);
                await session.FlushAsync(cancellationToken).ConfigureAwait(false);

                await executeInTransactionAfterSavingAsyncFunc(entity, null).ConfigureAwait(false);

                await session.FlushAsync(cancellationToken).ConfigureAwait(false);
                await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                return entity;
            }
            finally
            {
                transaction?.Dispose();
                session?.Dispose();
            }
        }

        /// <inheritdoc />
        public async Task DeleteInTransactionScopeAsync<TIdentity, T>(TIdentity identity,
            Func<TIdentity, IDbQueryProvider, Task<T>> retrieveAsyncFunc,
            Func<T, IDbEntityManipulator, Task> executeInTransactionAsyncFunc,
            CancellationToken cancellationToken = default)
        {
            var sessionManipulator = this; // Compiler issue.
            ISession session = default;

            try
            {
                session = _sessionFactory.GetNewSession();
                // The read happens before the transaction begins, using a query provider on this
                // session, so only the callback's writes run inside the transaction.
                var readOnlyEntity = await retrieveAsyncFunc(identity, new NHibernateContextualDbQueryableProvider(session))
                    .ConfigureAwait(false);

                var transaction = session.BeginTransaction(IsolationLevel.ReadCommitted);
                try
                {
                    // Unlike the modify methods, the callback gets one manipulator instance
                    // directly rather than a factory.
                    await executeInTransactionAsyncFunc(readOnlyEntity, new NHibernateDbEntityManipulator(session))
                        .ConfigureAwait(false);
                    await session.FlushAsync(cancellationToken).ConfigureAwait(false);
                    await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    // Logged with a deletion-specific message; the rollback and the rethrow that
                    // keeps the stack trace then match the modify methods.
                    sessionManipulator._logger.Error("Error during deletion in transaction", exception);
                    await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                finally
                {
                    transaction?.Dispose();
                }
            }
            finally
            {
                session?.Dispose();
            }
        }
    }

    /// <summary>
    /// The cancellation of the session's reads and writes within a manipulation.
    /// </summary>
    internal static class SessionManipulationExtensions
    {
        /// <summary>
        /// The token that a read or write of the manipulation observes: the caller's, as long as the session is open;
        /// a closed session cancels at once.
        /// </summary>
        internal static CancellationToken GetManipulationCancellationToken(this ISession session, CancellationToken cancellationToken)
            => session.IsOpen ? cancellationToken : new CancellationToken(true);
    }
}
