/*
 * Builds, through a fluent interface, the description of how one version of type T maps to and
 * from a MetaObject: single property or field mappings, list mappings, custom actions in each
 * direction, and an optional constructor. Each builder method wraps its strongly typed lambdas in
 * object-typed delegates that cast back to T, TProp or TOld when invoked. Consumers reading
 * through IGenericClassMap can therefore run them without knowing T. Every builder method returns
 * this instance so calls chain, and mappings pile up in the order they are registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Tools.TypeMapping
{
    class GenericClassMap<T> : IGenericClassMap, IGenericClassMapBuilder<T>
    {
        /// <summary>
        /// These lists are filled only by the builder methods below, in call order, and are handed
        /// out as enumerables by the properties further down.
        /// </summary>
        private readonly List<PropertyOrFieldMapping> _properties;
        private readonly List<PropertyListMapping> _listProperties;
        private readonly List<Action<object, MetaObject>> _fromActions;
        private readonly List<Action<MetaObject, object>> _toActions;

        public GenericClassMap(int version, string mapIdentifier, bool isDefaultMigrationMap)
        {
            // The identification ties this map to typeof(T) together with the given version and
            // identifier.
            MapIdentification = new MapIdentification(typeof(T), version, mapIdentifier);
            IsDefaultMigrationMap = isDefaultMigrationMap;
            _properties = new List<PropertyOrFieldMapping>();
            _listProperties = new List<PropertyListMapping>();
            _fromActions = new List<Action<object, MetaObject>>();
            _toActions = new List<Action<MetaObject, object>>();
        }

        // -- Ctor --
        public Func<MetaObject, object> CtorFunction { get; set; }

        // -- Identify --
        public MapIdentification MapIdentification { get; private set; }

        public IEnumerable<PropertyOrFieldMapping> Properties => _properties;
        public IEnumerable<PropertyListMapping> ListProperties => _listProperties;

        public IEnumerable<Action<object, MetaObject>> FromActions => _fromActions;
        public IEnumerable<Action<MetaObject, object>> ToActions => _toActions;

        /// <summary>
        /// The override and the converter are wrapped only when supplied, so a null argument stays
        /// null in the mapping. The converter casts the stored value to TOld first, so a value of
        /// another type throws InvalidCastException when the converter runs.
        /// </summary>
        public IGenericClassMapBuilder<T> Prop<TPropField, TOld>(System.Linq.Expressions.Expression<Func<T, TPropField>> expression, string versionedName = null, Func<MetaObject, TPropField> getValueOverride = null, Func<TOld, TPropField> valueConverter = null)
        {
            Func<MetaObject, object> meta = null;
            if (getValueOverride != null)
                meta = (MetaObject m) => getValueOverride(m);

            Func<object, object> valueOverride = null;
            if (valueConverter != null)
                valueOverride = (object o) => valueConverter((TOld)o);

            var property = expression.GetPropertyInfo();

            // The expression is tried as a property first, and only when that yields null is it
            // tried as a field.
            if (property != null)
            {
                _properties.Add(new PropertyOrFieldMapping(property, typeof(TPropField), typeof(TOld), versionedName, meta, valueOverride));
            }
            else
            {
                var field = expression.GetFieldInfo();

                if (field != null)
                {
                    _properties.Add(new PropertyOrFieldMapping(field, typeof(TPropField), typeof(TOld), versionedName, meta, valueOverride));
                }
                else
                {
                    // The message carries the lambda body text, for example "x.Name", to show
                    // which member could not be resolved.
                    throw new FenterixInvalidOperationException("Could not find property or field: " + expression.Body?.ToString());
                }
            }
        
            return this;
        }

        /// <summary>
        /// Uses TPropField as the old type and passes no converter, so values map through
        /// unchanged.
        /// </summary>
        public IGenericClassMapBuilder<T> Prop<TPropField>(System.Linq.Expressions.Expression<Func<T, TPropField>> expression, string versionedName = null, Func<MetaObject, TPropField> getValueOverride = null)
        {
            return Prop<TPropField, TPropField>(expression, versionedName, getValueOverride);
        }

        public IGenericClassMapBuilder<T> List<TProp>(System.Linq.Expressions.Expression<Func<T, IEnumerable<TProp>>> propertyExpression, Func<TProp, bool> predicate = null, Action<T, TProp> addAction = null, Action<T> beforeAddAction = null, bool enableGenericAddWhenList = true, string versionedName = null)
        {
            return List<TProp, TProp>(propertyExpression, predicate, addAction, beforeAddAction, enableGenericAddWhenList, versionedName);
        }

        public IGenericClassMapBuilder<T> List<TProp, TOld>(System.Linq.Expressions.Expression<Func<T, IEnumerable<TProp>>> propertyExpression, Func<TProp, bool> predicate = null, Action<T, TProp> addAction = null, Action<T> beforeAddAction = null, bool enableGenericAddWhenList = true, string versionedName = null, Func<TOld, TProp> elementValueConverter = null)
        {
            // Only a property is looked up here, with no field fallback and no exception of its
            // own.
            var propertyInfo = propertyExpression.GetPropertyInfo();

            // Each hook is wrapped only if given. The predicate and the add action cast the
            // element to TProp, while the before-add and add actions cast the owner to T. The
            // element converter casts the stored element to TOld.
            _listProperties.Add(new PropertyListMapping(propertyInfo, typeof(TProp), typeof(TOld), versionedName, enableGenericAddWhenList, predicate == null ? null : 
                    (object instance) => predicate((TProp) instance),
                beforeAddAction == null ? null :
                    (object instance) => beforeAddAction((T) instance),
                addAction == null ? null :
                    (object instance, object listElement) => addAction((T) instance, (TProp) listElement),
                elementValueConverter == null ? null :
                    (object o) => elementValueConverter((TOld)o)
            ));

            return this;
        }

        public bool IsDefaultMigrationMap { get; private set; }

        /// <summary>
        /// Either direction, or both, may be registered in one call. Each is wrapped separately,
        /// with MakeGeneric supplying a MetaObject&lt;T&gt; view, and calling with both null adds
        /// nothing.
        /// </summary>
        public IGenericClassMapBuilder<T> Action(Action<T, MetaObject<T>> fromFunc = null, Action<MetaObject<T>, T> toFunc = null)
        {
            if (fromFunc != null)
            {
                _fromActions.Add((object from, MetaObject to) => fromFunc((T) from, to.MakeGeneric<T>()));
            }

            if (toFunc != null)
            {
                _toActions.Add((MetaObject to, object from) => toFunc(to.MakeGeneric<T>(), (T) from));
            }

            return this;
        }

        public IGenericClassMapBuilder<T> ActionFrom(Action<T, MetaObject<T>> fromFunc)
        {
            return Action(fromFunc: fromFunc);
        }

        public IGenericClassMapBuilder<T> ActionTo(Action<MetaObject<T>, T> toFunc)
        {
            return Action(toFunc: toFunc);
        }

        /// <summary>
        /// Each call replaces any earlier constructor, so the last registration wins.
        /// </summary>
        public IGenericClassMapBuilder<T> Ctor(Func<MetaObject<T>, T> ctor)
        {
            CtorFunction = (MetaObject m) => ctor(m.MakeGeneric<T>());
            return this;
        }
    }
}
