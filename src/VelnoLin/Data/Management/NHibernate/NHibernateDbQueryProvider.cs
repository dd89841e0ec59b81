/*
 * Runs caller-supplied LINQ queries through NHibernate stateless sessions, one fresh session per
 * call. Each method opens a session from the injected factory and hands its Query<TEntity>() to
 * the caller's function or to RowNumberQueryProvider. It then disposes the session once the
 * result, or the awaited task, is complete. The factory is the only state kept between calls.
 */
using NHibernate.Linq;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.NHibernate.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using VelnoLin.Data.Management.NHibernate.Query.RowNumber;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.NHibernate
{
    /// <summary>
    /// Query Provider for NHibernate.
    /// </summary>
    public partial class NHibernateDbQueryProvider : IDbQueryProvider
    {
        /// <summary>
        /// Set once in the constructor; every call asks it for a new stateless session, so no
        /// session outlives a single query call.
        /// </summary>
        private readonly INHibernateSessionFactory _sessionFactory;

        /// <summary>
        /// Creator of NHibernateDbQueryProvider implementation of IDbQueryProvider.
        /// </summary>
        /// <param name="sessionFactory"><see cref="INHibernateSessionFactory"/></param>
        public NHibernateDbQueryProvider(INHibernateSessionFactory sessionFactory)
        {
            // A null factory fails here at construction rather than on the first query.
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
        }

        /// <inheritdoc />
        public TResult Query<TEntity, TResult>(Func<IQueryable<TEntity>, TResult> queryFunc) where TEntity : DtoBase
        {
            using (var session = _sessionFactory.GetNewStatelessSession())
            {
                // The session is disposed on return, so queryFunc must materialize its result (for
                // example with ToList) rather than return a deferred query.
                return queryFunc(session.Query<TEntity>());
            }
        }

        /// <inheritdoc />
        public async Task<TResult> QueryAsync<TEntity, TResult>(Func<IQueryable<TEntity>, Task<TResult>> queryableTransformation, bool continueOnCapturedContext) where TEntity : DtoBase
        {
            using (var session = _sessionFactory.GetNewStatelessSession())
            {
                // Awaiting inside the using keeps the session open until the task finishes; the
                // flag chooses whether the continuation resumes on the captured context.
                return await queryableTransformation(session.Query<TEntity>()).ConfigureAwait(continueOnCapturedContext);
            }
        }

        /// <inheritdoc />
        public async Task<TEntity> QueryAsync<TEntity>(Func<IQueryable<TEntity>, Task<TEntity>> queryableTransformation, bool continueOnCapturedContext) where TEntity : DtoBase
        {
            using (var session = _sessionFactory.GetNewStatelessSession())
            {
                return await queryableTransformation(session.Query<TEntity>()).ConfigureAwait(continueOnCapturedContext);
            }
        }

        /// <inheritdoc />
        public async Task<IEnumerable<IRowNumberEntity<TEntity>>> QueryRowNumberAsync<TEntity>(Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> windowQuery,
            Expression<Func<TEntity, bool>> windowFilter, bool includeEntity, CancellationToken cancellationToken = default) where TEntity : DtoBase
        {
            using (var session = _sessionFactory.GetNewStatelessSession())
            {
                // Unlike the other async methods, this one always uses ConfigureAwait(false).
                return await RowNumberQueryProvider.QueryRowNumberAsync<TEntity, TEntity>(session, windowQuery, windowFilter, includeEntity, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
