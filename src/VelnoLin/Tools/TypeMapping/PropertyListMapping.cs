/*
 * Validates, converts and appends a batch of values to a collection-typed property, accessed
 * through reflection. SetValue checks and converts every value into a staging list first. It then
 * adds them to the collection the property already holds, either through a supplied add action or
 * through the collection's public Add method. Predicate and BeforeAddAction are only stored here,
 * defaulting to accept-all and do-nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.TypeMapping
{
    internal class PropertyListMapping
    {
        private readonly PropertyInfo _propertyInfo;
        private readonly Type _genericMemberType;
        private readonly Type _genericSourceType;
        private readonly bool _enableGenericAddWhenList;
        private readonly Action<object, object> _addAction;
        private readonly Func<object, object> _elementValueConverter;

        public PropertyListMapping(PropertyInfo propertyInfo, Type genericMemberType, Type genericSourceType,
            string versionedName, bool enableGenericAddWhenList = true, Func<object, bool> predicate = null,
            Action<object> beforeAddAction = null, Action<object, object> addAction = null,
            Func<object, object> elementValueConverter = null)
        {
            // Only the declared property type is checked, and any type implementing the
            // non-generic IEnumerable passes.
            if (!propertyInfo.PropertyType.GetInterfaces().Contains(typeof(IEnumerable)))
            {
                throw new FenterixInvalidOperationException("List Property expected.");
            }

            _propertyInfo = propertyInfo;
            _genericMemberType = genericMemberType;
            _genericSourceType = genericSourceType;
            _elementValueConverter = elementValueConverter;
            Name = propertyInfo.Name;
            VersionedName = versionedName ?? propertyInfo.Name;
            Predicate = predicate ?? (o => true);
            BeforeAddAction = beforeAddAction ?? (o => { });
            _enableGenericAddWhenList = enableGenericAddWhenList;
            _addAction = addAction;
        }

        public Func<object, bool> Predicate { get; private set; }

        public Action<object> BeforeAddAction { get; private set; }

        public string Name { get; private set; }

        public string VersionedName { get; private set; }

        public IEnumerable GetValue(object instance)
        {
            return (IEnumerable) _propertyInfo.GetValue(instance, null);
        }

        public void SetValue(object instance, IEnumerable<object> propertyValues)
        {
            // Every element is validated and converted before the target collection is touched, so
            // a failing element throws with nothing added yet.
            var hypotheticalList = new List<object>();
            foreach (var processedObject in propertyValues)
            {
                var value = processedObject;
                if (!value.IsInstanceOf(_genericSourceType))
                {
                    throw new FenterixInvalidOperationException("SourceType '" + _genericSourceType.FullName +
                                                           "' doesnt match value: " + value);
                }

                // Conversion sits between the two type checks: the raw element must match the
                // source type and the converted one the member type. With no converter, both
                // checks apply to the same value.
                if (_elementValueConverter != null)
                {
                    value = _elementValueConverter(value);
                }

                if (!value.IsInstanceOf(_genericMemberType))
                {
                    throw new FenterixInvalidOperationException("Value '" + value + "' cannot set for type " +
                                                           _genericSourceType.FullName +
                                                           ". Are you missing a conversion function?");
                }

                hypotheticalList.Add(value);
            }


            // The property is read, not assigned: values are appended to the collection the
            // instance already holds, so existing items stay.
            var list = GetValue(instance);

            IDisposable bulkDisposable = null;
            // If the collection supports bulk changes, all additions run inside one bulk scope,
            // which the finally block ends even when an add throws.
            if (list is IBulkChangeCapable bulkCapable)
            {
                bulkDisposable = bulkCapable.BeginBulkChange();
            }

            try
            {
                // A supplied add action takes precedence and receives the owning instance, not the
                // collection. If neither path applies, for example with generic add disabled, the
                // staged values are dropped.
                if (_addAction != null)
                {
                    hypotheticalList.ForEach(value => _addAction(instance, value));
                }
                else if (!list.IsInstanceOfGenericType(typeof(ReadOnlyCollection<>)) // Readonly collections do not have an add method and cannot be added to.
                         && list.GetType().GetInterfaces().Where(type => type.IsGenericType)
                             .Select(type => type.GetGenericTypeDefinition())
                             .Any(type => type == typeof(IList<>))
                         && _enableGenericAddWhenList)
                {
                    // Add is looked up by name on the runtime collection type and invoked once per
                    // staged value, in input order.
                    var addMethod = list.GetType().GetMethod("Add");
                    hypotheticalList.ForEach(value => { addMethod.Invoke(list, new[] {value}); });
                }
            }
            finally
            {
                bulkDisposable?.Dispose();
            }
        }
    }
}
