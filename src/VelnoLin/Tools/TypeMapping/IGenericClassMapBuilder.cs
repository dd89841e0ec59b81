/*
 * Defines a fluent builder that describes how a type T maps to and from MetaObject. Each call adds
 * a property, list, custom action or constructor rule and returns the builder, so calls can be
 * chained. Property and list rules accept an optional versionedName, and the TOld overloads add
 * converters from a stored type TOld.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace VelnoLin.Tools.TypeMapping
{
    public interface IGenericClassMapBuilder<T>
    {
        /// <summary>
        /// Maps one property chosen by the expression. The valueConverter turns a TOld value into
        /// the property type, and getValueOverride produces the property value from a MetaObject.
        /// </summary>
        IGenericClassMapBuilder<T> Prop<TPropField, TOld>(
            Expression<Func<T, TPropField>> expression, string versionedName = null,
            Func<MetaObject, TPropField> getValueOverride = null,
            Func<TOld, TPropField> valueConverter = null);

        /// <summary>
        /// Maps one property whose stored value has the property's own type.
        /// </summary>
        IGenericClassMapBuilder<T> Prop<TPropField>(Expression<Func<T, TPropField>> expression,
            string versionedName = null, Func<MetaObject, TPropField> getValueOverride = null);

        /// <summary>
        /// Maps a list property whose stored elements have the element type of the list.
        /// </summary>
        IGenericClassMapBuilder<T> List<TProp>(Expression<Func<T, IEnumerable<TProp>>> propertyExpression,
            Func<TProp, bool> predicate = null, Action<T, TProp> addAction = null,
            Action<T> beforeAddAction = null, bool enableGenericAddWhenList = true,
            String versionedName = null);

        /// <summary>
        /// Works like the single-type List overload, except that elementValueConverter turns each
        /// TOld element into TProp.
        /// </summary>
        IGenericClassMapBuilder<T> List<TProp, TOld>(Expression<Func<T, IEnumerable<TProp>>> propertyExpression,
            Func<TProp, bool> predicate = null, Action<T, TProp> addAction = null,
            Action<T> beforeAddAction = null, bool enableGenericAddWhenList = true,
            String versionedName = null,
            Func<TOld, TProp> elementValueConverter = null);

        /// <summary>
        /// Registers both directions of custom action in one call. Both are optional; ActionFrom
        /// and ActionTo set a single direction.
        /// </summary>
        IGenericClassMapBuilder<T> Action(Action<T, MetaObject<T>> fromFunc = null,
            Action<MetaObject<T>, T> toFunc = null);

        IGenericClassMapBuilder<T> ActionFrom(Action<T, MetaObject<T>> fromFunc);
        IGenericClassMapBuilder<T> ActionTo(Action<MetaObject<T>, T> toFunc);

        /// <summary>
        /// Supplies the function that builds a T from a MetaObject&lt;T&gt;.
        /// </summary>
        IGenericClassMapBuilder<T> Ctor(Func<MetaObject<T>, T> ctor);
    }
}
