/*
 * Routes property set requests, each naming a property through a lambda such as () => Foo, to the
 * setters registered for that property. Registering a setter reads the PropertyInfo from the
 * lambda's member access and pairs it with either a caller's delegate or a reflection write on a
 * given target. A set request reads the PropertyInfo the same way and runs every registered setter
 * whose property matches, in registration order. A request that matches no setter does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    public class PropertySetHelper
    {
        #region Fields

        /// <summary>
        /// Setters are never removed, and registering the same property twice makes both setters
        /// run on each request.
        /// </summary>
        private readonly List<PropertySetter> _setters;

        #endregion


        #region Constructors

        public PropertySetHelper()
        {
            _setters = new List<PropertySetter>();
        }

        #endregion


        #region Public Methods

        public PropertySetHelper RegisterSetter<T>(Expression<Func<T>> property, Action<T> setter)
        {
            // The cast to T throws InvalidCastException if a value of another type arrives, which
            // can happen through the untyped HandleSetRequest overload.
            _setters.Add(new PropertySetter(GetPropertyInfo(property), o => setter((T)o)));
            return this;
        }


        public PropertySetHelper RegisterGenericSetter<T>(Expression<Func<T>> property, object target)
        {
            var propertyInfo = GetPropertyInfo(property);
            _setters.Add(new PropertySetter(
                                            propertyInfo,
                                            o =>
                                            {
                                                // Writes by reflection with no index arguments, so
                                                // target must be an instance that has this property.
                                                propertyInfo.SetValue(target, o, null);
                                            })
            );

            return this;
        }

        public void HandleSetRequest<T>(Expression<Func<T>> property, T value)
        {
            DoHandleSetRequest(property, value);
        }

        public void HandleSetRequest(LambdaExpression property, object value)
        {
            DoHandleSetRequest(property, value);
        }

        #endregion


        #region Private Methods

        private void DoHandleSetRequest(LambdaExpression property, object value)
        {
            var propertyInfo = GetPropertyInfo(property);

            // Matching uses only the property name and type, not the declaring class, so
            // same-named properties of the same type on different classes match each other.
            _setters
                .Where(propertySetter => propertySetter.PropertyInfo.PropertyType == propertyInfo.PropertyType && propertySetter.PropertyInfo.Name == propertyInfo.Name)
                .ForEach(propertySetter => propertySetter.Set(value));
        }

        private static PropertyInfo GetPropertyInfo(object property)
        {
            // Throws InvalidCastException when the lambda body is not a member access of a
            // property, for example a method call, a field access, or a Convert node.
            var lambda = (LambdaExpression)property;

            var memberExpression = (MemberExpression)lambda.Body;
            return (PropertyInfo)memberExpression.Member;
        }

        #endregion
    }
}
