/*
 * Extension methods that test whether a value fits a type: one walks the class chain for an open
 * generic definition, the other also accepts nulls and defined enum names or numbers.
 */
using System;
using System.Reflection;

namespace VelnoLin.Tools.TypeMapping
{
    internal static class TypeExtensions
    {
        public static bool IsInstanceOfGenericType(this object instance, Type type)
        {
            if (instance == null) return false;
            // Closed types such as List<int> are rejected; only an open definition like List<> can
            // match.
            if (!type.IsGenericTypeDefinition) return false;

            var instanceType = instance.GetType();

            while (true)
            {
                if (instanceType == null)
                    return false;

                if (instanceType.IsGenericType)
                {
                    var genericType = instanceType.GetGenericTypeDefinition();
                    if (genericType == type)
                        return true;
                }

                // Interfaces are never examined; the loop ends once BaseType runs out past object.
                instanceType = instanceType.BaseType;
            }
        }

        public static bool IsInstanceOf(this object instance, Type type)
        {
            if (instance == null)
            {
                if (System.Nullable.GetUnderlyingType(type) != null)
                {
                    return true;
                }

                // Null fits reference types and Nullable<T>, but not plain value types such as
                // int.
                return !type.IsValueType;
            }

            // For enums, a member name string or a value of the underlying type counts when the
            // enum defines it.
            if (type.IsEnum
                && (instance is string || instance.GetType() == type || instance.GetType() == Enum.GetUnderlyingType(type))
                && type.IsEnumDefined(instance))
            {
                return true;
            }

            return type.IsInstanceOfType(instance);
        }
    }
}
