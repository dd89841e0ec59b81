/*
 * Writes DTO entities to the database through one NHibernate session supplied at construction,
 * choosing Save for new records and Merge for existing ones. An entity counts as existing when its
 * Key is non-zero, and callers can pass that result to InsertOrUpdateAsync, which also has a
 * static form for use with any session. Nothing here flushes or commits, so changes reach the
 * database only when the session's owner flushes it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using NHibernate;

namespace VelnoLin.Data.Management.NHibernate;

public class NHibernateDbEntityManipulator : IDbEntityManipulator
{
    /// <summary>
    /// Every method shares this session, while its lifetime and flushing stay with whoever created
    /// it.
    /// </summary>
    private readonly ISession _session;

    public NHibernateDbEntityManipulator(ISession session)
    {
        _session = session;
    }

    /// <inheritdoc />
    public bool IsExistingEntity<TEntity>(TEntity entity)
        where TEntity : DtoBase
    {
        // A key of zero is taken as unassigned, so an entity with Key 0 goes to Save and one with
        // Key 42 goes to Merge.
        return entity.Key != 0;
    }

    /// <inheritdoc />
    public async Task<TEntity> InsertOrUpdateAsync<TEntity>(TEntity entity, bool isExistingEntity,
        CancellationToken cancellationToken)
        where TEntity : DtoBase
    {
        return await InsertOrUpdateAsync(_session, entity, isExistingEntity, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Insert or Update NHibernate entity.
    /// </summary>
    /// <param name="session">NHibernate session.</param>
    /// <param name="entity">NHibernate entity.</param>
    /// <param name="isExistingEntity">NHibernate entity is existing?</param>
    /// <param name="cancellationToken">Operation cancellation.</param>
    public static async Task<TEntity> InsertOrUpdateAsync<TEntity>(ISession session, TEntity entity,
        bool isExistingEntity, CancellationToken cancellationToken = default)
        where TEntity : DtoBase
    {
        // Merge copies the entity's state onto the session's persistent instance and returns that
        // instance, so callers must use the returned object, whereas Save attaches the passed
        // object itself, which is why it is returned unchanged below.
        if (isExistingEntity)
            return await session.MergeAsync(entity, cancellationToken).ConfigureAwait(false); 
        else
            await session.SaveAsync(entity, cancellationToken).ConfigureAwait(false);

        return entity;
    }

    /// <inheritdoc />
    public async Task<TEntity> InsertAsync<TEntity>(TEntity entity, CancellationToken cancellationToken = default)
        where TEntity : DtoBase
    {
        await _session.SaveAsync(entity, cancellationToken).ConfigureAwait(false); 
        return entity;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<TEntity>> InsertAsync<TEntity>(IEnumerable<TEntity> entities,
        CancellationToken cancellationToken = default)
        where TEntity : DtoBase
    {
        // Each record is saved on its own; the session has no persister for the collection itself.
        foreach (var entity in entities)
            await _session.SaveAsync(entity, cancellationToken).ConfigureAwait(false);
        return entities;
    }

    /// <inheritdoc />
    public async Task<TEntity> UpdateAsync<TEntity>(TEntity entity, CancellationToken cancellationToken = default)
        where TEntity : DtoBase
    {
        // The result may be a different object from the argument, and the argument itself stays
        // detached.
        return await _session.MergeAsync(entity, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<IEnumerable<TEntity>> UpdateAsync<TEntity>(IEnumerable<TEntity> entities,
        CancellationToken cancellationToken = default)
        where TEntity : DtoBase
    {
        // Each record is merged on its own; the session has no persister for the collection itself.
        var updated = new List<TEntity>();
        foreach (var entity in entities)
            updated.Add(await _session.MergeAsync(entity, cancellationToken).ConfigureAwait(false));
        // The merged instances are returned in input order, not the objects that were passed in.
        return updated;
    }

    /// <inheritdoc />
    public async Task DeleteAsync<TEntity>(TEntity entity, CancellationToken cancellationToken = default)
        where TEntity : DtoBase
    {
        await _session.DeleteAsync(entity, cancellationToken).ConfigureAwait(false); 
    }
}
