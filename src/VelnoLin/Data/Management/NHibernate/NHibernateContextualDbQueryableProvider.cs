/*
 * Hands out LINQ queries over one NHibernate session: each method builds a new queryable for the
 * entity type and passes it to a caller-supplied function. Row-number queries are forwarded with
 * the same session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.NHibernate.Query.RowNumber;
using NHibernate;

namespace VelnoLin.Data.Management.NHibernate;

internal class NHibernateContextualDbQueryableProvider : IDbQueryProvider
{
    private readonly ISession _session;

    /// <summary>
    /// A null session fails here, so the query methods can use it without checks.
    /// </summary>
    public NHibernateContextualDbQueryableProvider(ISession session) => _session = session ?? throw new ArgumentNullException(nameof(session));

    /// <summary>
    /// Execution happens inside queryFunc; a deferred IQueryable it returns still needs the session
    /// open.
    /// </summary>
    public TResult Query<TEntity, TResult>(Func<IQueryable<TEntity>, TResult> queryFunc) where TEntity : DtoBase => queryFunc(_session.Query<TEntity>());

    /// <summary>
    /// Passing false lets the continuation resume without the captured synchronization context.
    /// </summary>
    public async Task<TResult> QueryAsync<TEntity, TResult>(Func<IQueryable<TEntity>, Task<TResult>> queryFunc, bool continueOnCapturedContext) where TEntity : DtoBase 
        => await queryFunc(_session.Query<TEntity>()).ConfigureAwait(continueOnCapturedContext);
    
    public async Task<TEntity> QueryAsync<TEntity>(Func<IQueryable<TEntity>, Task<TEntity>> queryFunc, bool continueOnCapturedContext) where TEntity : DtoBase 
        => await queryFunc(_session.Query<TEntity>()).ConfigureAwait(continueOnCapturedContext);

    /// <inheritdoc />
    public Task<IEnumerable<IRowNumberEntity<TEntity>>> QueryRowNumberAsync<TEntity>(Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> windowQuery, Expression<Func<TEntity, bool>> windowFilter, bool includeEntity, CancellationToken cancellationToken = default) where TEntity : DtoBase
        => RowNumberQueryProvider.QueryRowNumberAsync<TEntity, TEntity>(_session, windowQuery, windowFilter, includeEntity, cancellationToken);
}
