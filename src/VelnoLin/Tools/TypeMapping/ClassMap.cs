using System;
using System.Collections.Generic;
using VelnoLin.Tools.Exceptions;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace VelnoLin.Tools.TypeMapping
{
    public class ClassMapBase
    {
        protected readonly List<Tuple<PropertyInfo, PropertyInfo>> _properties;
        protected readonly List<Action<object, object>> _actions;

        protected ClassMapBase(Type type1, Type type2)
        {
            Type1 = type1;
            Type2 = type2;
            _properties = new List<Tuple<PropertyInfo, PropertyInfo>>();
            _actions = new List<Action<object, object>>();
            // Without a Ctor call, the target is made through its parameterless constructor.
            CtorFunction = from => Activator.CreateInstance(type2, true);
        }

        internal Type Type1 { get; private set; }
        internal Type Type2 { get; private set; }
        internal IEnumerable<Tuple<PropertyInfo, PropertyInfo>> Properties => _properties;
        internal IEnumerable<Action<object, object>> Actions => _actions;
        internal Func<object, object> CtorFunction { get; set; }


        /// <summary>
        /// Appends this map's property pairs to the given map with source and target swapped.
        /// Actions and the constructor function are not copied.
        /// </summary>
        protected void Revert(ClassMapBase plainCopy)
        {
            plainCopy._properties.AddRange(_properties.Select(propertyInfo => new Tuple<PropertyInfo, PropertyInfo>(propertyInfo.Item2, propertyInfo.Item1)).ToList());
        }
    }

    public class ClassMap<T1, T2> : ClassMapBase
    {
        private readonly TypeMapper _typeMapper;

        public ClassMap(TypeMapper typeMapper)
            : base(typeof(T1), typeof(T2))
        {
            _typeMapper = typeMapper;
        }

        // Associe une propriété de T1 à une propriété de T2 ; sans seconde expression, la propriété de même nom est utilisée.
        public ClassMap<T1, T2> Prop<TProp>(Expression<Func<T1, TProp>> propertyExpression1, Expression<Func<T2, TProp>> propertyExpression2 = null)
        {
            var propertyInfo1 = ExpressionExtensions.GetPropertyInfo(propertyExpression1);
            // Without a second expression, the T2 property with the same name is used, whether
            // public or non-public.
            var propertyInfo2 = propertyExpression2 != null ? ExpressionExtensions.GetPropertyInfo(propertyExpression2) : 
                typeof(T2)?.GetProperty(propertyInfo1.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // A missing counterpart fails at definition time, so copying never meets a
            // half-defined pair.
            if (propertyInfo2 == null)
                throw new FenterixInvalidOperationException("Property not found.");
            _properties.Add(new Tuple<PropertyInfo, PropertyInfo>(propertyInfo1, propertyInfo2));
            return this;
        }

        public ClassMap<T1, T2> Action(Action<T1, T2> func)
        {
            // The casts run only when the action is invoked, so a wrong object type fails at copy
            // time.
            _actions.Add((from, to) => func((T1)from, (T2)to));
            return this;
        }

        public ClassMap<T1, T2> Ctor(Func<T1, T2> ctor)
        {
            // A later call replaces any earlier constructor function.
            CtorFunction = (i) => ctor((T1)i);
            return this;
        }

        /// <summary>
        ///     We inverse la classe d'enregitrement. mapping de type2 vers type1
        /// </summary>
        public ClassMap<T2, T1> Revert()
        {
            // The reversed map carries only the swapped property pairs. Actions and the
            // constructor must be defined again.
            var plainCopy = _typeMapper.DefineMap<T2, T1>();
            Revert(plainCopy);
            return plainCopy;
        }
    }
}
