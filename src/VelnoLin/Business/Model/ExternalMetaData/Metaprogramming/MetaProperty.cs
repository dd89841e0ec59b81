using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Business.Model.ExternalMetaData.Metaprogramming
{
    /// <summary>
    /// Host Class of the MetaAttribute on a single property which exposes Get and Set
    /// Also solves the issue of the prefixes and property chains for deep nested objects.
    /// </summary>
    public class MetaProperty
    {
        /// <summary>
        /// Private Ctor; Requires init to have business logic
        /// SD-282 : Added pathPrefix
        /// </summary>
        private MetaProperty(PropertyInfo propertyInfo, object target, string pathPrefix)
        {
            // The prefix is concatenated with no separator, so a caller that wants "a/b" style
            // paths must pass a prefix that already ends with the separator. A null prefix leaves
            // just the property name.
            PathPrefix = pathPrefix + propertyInfo.Name;
            _propertyInfo = propertyInfo;
            _target = target;
        }

        private readonly PropertyInfo _propertyInfo;
        private readonly object _target;

        #region Debug

        /// <summary>
        /// SD-282 : Added Debug Property for 'PathPrefix'
        /// </summary>
        public string PathPrefix { get; set; }
            
        #endregion

        #region Static

        /// <summary>
        /// Constructor
        /// </summary>
        public static MetaProperty FromPropertyInfo(PropertyInfo propertyInfo, object target, string pathPrefix)
        {
            return new MetaProperty(propertyInfo, target, pathPrefix);
        }

        #endregion

        #region Extended Object Behavior

        /// <inheritdoc />
        public override string ToString()
        {
            return "{MetaProperty PathPrefix = " + PathPrefix + "}";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the Object Value Property
        /// </summary>
        public void Set(object value)
        {
            // The empty index array means only non-indexed properties are supported, and an
            // indexer property throws here. A value of the wrong type or a read-only property also
            // throws.
            _propertyInfo.SetValue(_target, value, new object[0]);
        }

        /// <summary>
        /// Gets the Object Value Property
        /// </summary>
        public object Get()
        {
            // Each call reads the current value from the captured target, so the value is never
            // cached.
            return _propertyInfo.GetValue(_target, new object[0]);
        }

        /// <summary>
        /// Indicates whether the property implements IList<>
        /// </summary>
        public bool IsList()
        {
            // Only interfaces implemented by the property type are inspected. A property declared
            // as IList<T> itself returns false, because GetInterfaces does not include the type
            // itself, while List<T> and arrays return true.
            return _propertyInfo.PropertyType.GetInterfaces().Any(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>));
        }
        #endregion
    }
}
