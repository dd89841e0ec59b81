/*
 * Turns each raw SQL result row into a RowNumberEntity. The constructor maps the first column
 * alias of the identifier and of each mapped property to the like-named property of TEntity.
 * TransformTuple reads column 0 as the row number and copies the later columns into an entity
 * through that map.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using NHibernate;
using NHibernate.Persister.Entity;
using NHibernate.Transform;

namespace VelnoLin.Data.Management.NHibernate.Query.RowNumber
{
    internal class RowNumberQueryResultTransformer<TEntity> : IResultTransformer
    {
        private readonly IDictionary<string, PropertyInfo> _columns;

        public RowNumberQueryResultTransformer(ISessionFactory sessionFactory)
        {
            _columns = new Dictionary<string, PropertyInfo>();

            var factory = (AbstractEntityPersister)sessionFactory.GetClassMetadata(typeof(TEntity));

            var identifierColumns = factory.GetSubclassPropertyColumnAliases(factory.IdentifierPropertyName, null);

            if (identifierColumns.Length != 0)
            {
                _columns[identifierColumns[0]] = typeof(TEntity).GetProperty(factory.IdentifierPropertyName);
            }

            var propertyNames = factory.PropertyNames;

            for (var i = 0; i < propertyNames.Length; i++)
            {
                var prop = propertyNames[i];

                var cols = factory.GetSubclassPropertyColumnAliases(prop, null);

                if (cols.Length == 0)
                {
                    continue;
                }

                _columns[cols[0]] = typeof(TEntity).GetProperty(prop);
            }
        }

        public IList TransformList(IList collection)
        {
            return collection;
        }

        public object TransformTuple(object[] tuple, string[] aliases)
        {
            // A row holding only the row number yields a default entity. Wider rows get a new
            // TEntity from its parameterless constructor.
            var entity = tuple.Length <= 1 ? default(TEntity) : System.Activator.CreateInstance<TEntity>();

            for (var i = 1; i < tuple.Length; i++)
            {
                var property = _columns[aliases[i]];
                var columnValue = tuple[i];

                // A value is set only if its runtime type fits the property. A null value never
                // passes, since IsAssignableFrom returns false for null.
                if (property.PropertyType.IsAssignableFrom(columnValue?.GetType()))
                {
                    property.SetValue(entity, tuple[i], null);
                    continue;
                }
            }

            // Column 0 must hold a boxed long, or this unboxing cast throws.
            return new RowNumberEntity<TEntity>((long)tuple[0], entity);
        }
    }
}
