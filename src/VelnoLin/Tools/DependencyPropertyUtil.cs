/*
 * Registers WPF dependency properties, taking the name from a lambda such as o => o.Title instead
 * of a string. Each public overload builds a PropertyMetadata from an optional default, change
 * callback and coerce callback, then hands it to one private helper that calls
 * DependencyProperty.Register.
 */
using System;
using System.Linq.Expressions;
using System.Windows;

namespace VelnoLin.Tools
{
    public static class DependencyPropertyUtil
    {
        public static DependencyProperty Register<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression)
        {
            // The cast picks the constructor that takes only a change callback, since a bare null
            // would match both it and the one taking a default value.
            return RegisterWithMetadata(nameExpression, new PropertyMetadata((PropertyChangedCallback)null));
        }

        public static DependencyProperty Register<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression, TProperty defaultValue)
        {
            return RegisterWithMetadata(nameExpression, new PropertyMetadata(defaultValue));
        }

        public static DependencyProperty Register<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression, Action<TOwner, TProperty, TProperty> propertyChangedCallback)
            where TOwner : DependencyObject
        {
            // Adapts WPF's untyped callback: the sender is cast to TOwner and the old and new
            // values to TProperty, passed in that order.
            return RegisterWithMetadata(nameExpression, new PropertyMetadata((dobj, args)
                                                               => propertyChangedCallback((TOwner)dobj, (TProperty)args.OldValue, (TProperty)args.NewValue)));
        }


        public static DependencyProperty Register<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression, TProperty defaultValue, Action<TOwner, TProperty, TProperty> propertyChangedCallback)
            where TOwner : DependencyObject
        {
            return RegisterWithMetadata(nameExpression, new PropertyMetadata(defaultValue, (dobj, args) =>
                                                                                 propertyChangedCallback((TOwner)dobj, (TProperty)args.OldValue, (TProperty)args.NewValue)));
        }


        public static DependencyProperty Register<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression,
                                        TProperty defaultValue, Action<TOwner, TProperty, TProperty> propertyChangedCallback,
                                        Func<TOwner, TProperty, TProperty> coerceCallback)
            where TOwner : DependencyObject
        {
            // Whatever the coerce callback returns is boxed back to object and becomes the
            // property's effective value.
            return RegisterWithMetadata(nameExpression, new PropertyMetadata(defaultValue,
                                                                            (dobj, args) => propertyChangedCallback((TOwner)dobj, (TProperty)args.OldValue, (TProperty)args.NewValue),
                                                                            (o, value) => coerceCallback((TOwner)o, (TProperty)value)));
        }


        private static DependencyProperty RegisterWithMetadata<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression, object metadata)
        {
            // The lambda body must be a plain member access, or the cast to MemberExpression
            // throws InvalidCastException; only the member's name is used.
            return DependencyProperty.Register(((MemberExpression)nameExpression.Body).Member.Name, typeof(TProperty), typeof(TOwner), (PropertyMetadata)metadata);
        }
    }
}
