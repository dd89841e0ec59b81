using System;
using System.Linq.Expressions;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Typed view that resolves property names from lambdas over T instead of strings.
    /// </summary>
    public class MetaObject<T> : MetaObject
    {
        public TProp GetValue<TProp>(Expression<Func<T, TProp>> propertyExpression)
        {
            var propertyName = propertyExpression.GetPropertyName();
            return base.GetValue<TProp>(propertyName);
        }

        /// <summary>
        /// The default is passed on as an object, so a default equal to null for TProp behaves the
        /// same as giving no default.
        /// </summary>
        public TProp GetValue<TProp>(Expression<Func<T, TProp>> propertyExpression, TProp defaultValue)
        {
            var propertyName = propertyExpression.GetPropertyName();
            return base.GetValue<TProp>(propertyName, defaultValue);
        }

        public TProp GetValue<TProp>(Expression<Func<T, TProp>> propertyExpression, GenericTypeMapper genericTypeMapper,
            TProp defaultValue)
        {
            var propertyName = propertyExpression.GetPropertyName();
            return base.GetValue<TProp>(propertyName, genericTypeMapper, defaultValue);
        }
    }
}
