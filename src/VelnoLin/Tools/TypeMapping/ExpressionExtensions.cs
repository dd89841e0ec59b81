using System;
using System.Linq.Expressions;
using System.Reflection;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.TypeMapping
{
    internal static class ExpressionExtensions
    {
        /// <summary>
        /// Gets member info for a property.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<T, TProp>(this Expression<Func<T, TProp>> propertyExpression)
        {
            return GetMemberInfo<T, TProp, PropertyInfo>(propertyExpression);
        }

        /// <summary>
        /// Gets member info for a field.
        /// </summary>
        public static FieldInfo GetFieldInfo<T, TProp>(this Expression<Func<T, TProp>> fieldExpression)
        {
            return GetMemberInfo<T, TProp, FieldInfo>(fieldExpression);
        }

        /// <summary>
        /// Generic use-case for obtaining MemberInfo from expressions.
        /// </summary>
        public static TMemberInfo GetMemberInfo<T, TMember, TMemberInfo>(this Expression<Func<T, TMember>> expression)
            where TMemberInfo : MemberInfo
        {
            // Only a bare member access counts. A body wrapped in a conversion, such as a
            // value-type member boxed to object, is not a MemberExpression and throws here.
            var member = expression.Body as MemberExpression;
            if (member == null)
                throw new FenterixInvalidOperationException("Member not found: " + expression.Body);

            // If the member is of a different kind than TMemberInfo, such as a field requested as
            // PropertyInfo, this returns null instead of throwing.
            return member.Member as TMemberInfo;
        }

        /// <summary>
        /// Gets the setter method of a property.
        /// </summary>
        /// <remarks>Post setter pattern only.</remarks>
        public static MethodInfo GetPropertySetter(this PropertyInfo propertyInfo)
        {
            // GetSetMethod(true) also returns non-public setters. Otherwise a set_ method with the
            // property's name is looked up on the declaring type.
            return propertyInfo.GetSetMethod(true) ?? propertyInfo.DeclaringType.GetMethod("set_" + propertyInfo.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }
}
