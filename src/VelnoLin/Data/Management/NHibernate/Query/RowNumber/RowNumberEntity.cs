/*
 * Immutable pairing of a row number with an entity, both fixed by the constructor and exposed
 * through read-only properties.
 */
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.Management.NHibernate.Query.RowNumber
{
    internal class RowNumberEntity<TEntity> : IRowNumberEntity<TEntity>
    {
        private readonly TEntity _entity;
        private readonly long _rowNumber;

        public RowNumberEntity(long rowNumber, TEntity entity)
        {
            _rowNumber = rowNumber;
            _entity = entity;
        }

        public TEntity Entity => _entity;

        public long RowNumber => _rowNumber;
    }
}
