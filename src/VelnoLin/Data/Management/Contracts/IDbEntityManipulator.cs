/*
 * Contract for writing DTO entities: an existence check, single and batch insert and update, a
 * combined insert-or-update and delete. Every write is async with an optional cancellation token.
 * IsExistingEntity is synchronous and returns a bool, which a caller can pass as
 * InsertOrUpdateAsync's isExistingEntity flag to check first and then choose the write path.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Management.Contracts
{
        public interface IDbEntityManipulator
        {
                bool IsExistingEntity<TEntity>(TEntity entity)
                    where TEntity : DtoBase;

                Task<TEntity> InsertAsync<TEntity>(
                    TEntity entity,
                    CancellationToken cancellationToken = default)
                    where TEntity : DtoBase;

                /// <summary>
                /// The batch overloads take and return IEnumerable, so the input may be a lazy
                /// sequence.
                /// </summary>
                Task<IEnumerable<TEntity>> InsertAsync<TEntity>(
                    IEnumerable<TEntity> entities,
                    CancellationToken cancellationToken = default)
                    where TEntity : DtoBase;

                /// <summary>
                /// The insert-versus-update choice is passed in by the caller through
                /// isExistingEntity, for example from IsExistingEntity, instead of being taken
                /// inside this method.
                /// </summary>
                Task<TEntity> InsertOrUpdateAsync<TEntity>(
                    TEntity entity,
                    bool isExistingEntity,
                    CancellationToken cancellationToken = default)
                    where TEntity : DtoBase;

                Task<TEntity> UpdateAsync<TEntity>(
                    TEntity entity,
                    CancellationToken cancellationToken = default)
                    where TEntity : DtoBase;

                Task<IEnumerable<TEntity>> UpdateAsync<TEntity>(
                    IEnumerable<TEntity> entities,
                    CancellationToken cancellationToken = default)
                    where TEntity : DtoBase;

                Task DeleteAsync<TEntity>(
                    TEntity entity,
                    CancellationToken cancellationToken = default)
                    where TEntity : DtoBase;
        }
}
