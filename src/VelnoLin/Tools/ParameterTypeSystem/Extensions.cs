/*
 * Turns a lambda that reads a property, such as () => obj.Prop, into its PropertyInfo. It checks
 * that the body is a property access, that the property's type matches the lambda's result type,
 * and that the property can be both read and written.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    internal static class Extensions
    {
        public static PropertyInfo GetPropertyInfo<T>(this Expression<Func<T>> propertyExpression)
        {
            MemberExpression body = (MemberExpression)propertyExpression.Body;
            if (body == null)
            {
                throw new Exception("Property not found");
            }

            PropertyInfo prop = body.Member as PropertyInfo;

            if (prop == null)
            {
                throw new Exception("Property not found.");
            }

            // The types must be exactly equal, so a property whose type only derives from T is
            // rejected.
            if (prop.PropertyType != typeof(T))
            {
                throw new Exception("Property types mismatch.");
            }

            if (!prop.CanRead || !prop.CanWrite)
            {
                throw new Exception("Property is not readable or not writeable.");
            }

            return prop;
        }
    }
}
