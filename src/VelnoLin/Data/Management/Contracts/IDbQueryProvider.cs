/*
 * Contract for running caller-supplied LINQ over an entity set: the caller receives an IQueryable
 * and returns any result, either synchronously or as a task. QueryRowNumberAsync pairs entities
 * with row numbers produced by an ordered window query and narrowed by a filter expression.
 * IRowNumberEntity carries each pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Management.Contracts
{
        public interface IDbQueryProvider
        {
                TResult Query<TEntity, TResult>(Func<IQueryable<TEntity>, TResult> queryFunc)
                    where TEntity : DtoBase;

                Task<TResult> QueryAsync<TEntity, TResult>(
                    Func<IQueryable<TEntity>, Task<TResult>> queryFunc,
                    bool continueOnCapturedContext)
                    where TEntity : DtoBase;

                Task<TEntity> QueryAsync<TEntity>(
                    Func<IQueryable<TEntity>, Task<TEntity>> queryFunc,
                    bool continueOnCapturedContext)
                    where TEntity : DtoBase;

                /// <summary>
                /// windowQuery must return IOrderedQueryable, so an ordering is always supplied for
                /// the numbering; includeEntity has no default.
                /// </summary>
                Task<IEnumerable<IRowNumberEntity<TEntity>>> QueryRowNumberAsync<TEntity>(
                    Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> windowQuery,
                    Expression<Func<TEntity, bool>> windowFilter, bool includeEntity, CancellationToken cancellationToken = default)
                    where TEntity : DtoBase;
        }

        /// <summary>
        /// Covariant in TEntity, so a row of a derived entity type can be used where a row of its
        /// base type is expected.
        /// </summary>
        public interface IRowNumberEntity<out TEntity>
        {
                TEntity Entity { get; }

                long RowNumber { get; }
        }
}
