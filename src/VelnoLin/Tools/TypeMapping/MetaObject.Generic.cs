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
        /// <summary>
        /// Reads a property by its stored name, e.g. the name of an earlier map version.
        /// </summary>
        public new TProp GetValue<TProp>(string propertyName, object defaultValue = null)
        {
            return base.GetValue<TProp>(propertyName, defaultValue);
        }

        /// <summary>
        /// Reads a property by its stored name; the default also gives the value's type.
        /// </summary>
        public TProp GetValue<TProp>(string propertyName, TProp defaultValue)
        {
            return base.GetValue<TProp>(propertyName, defaultValue);
        }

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
