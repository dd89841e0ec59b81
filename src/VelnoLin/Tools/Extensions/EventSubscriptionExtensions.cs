/*
 * Attaches callbacks to events and to property-change notifications, and returns a
 * DisposableHandle built around the matching removal action. SubscribeToEvent turns each raised
 * event's sender and args into a payload and passes it on. SubscribeToPropertyValueChange resolves
 * a property name from an expression. On each matching PropertyChanged, it reads the current value
 * through the compiled expression. The private helpers take the property from the expression body.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace VelnoLin.Tools.Extensions
{
    public static class EventSubscriptionExtensions
    {
        public static IDisposable SubscribeToEvent<TEventArgs, TPayload>(
            this Action<EventHandler<TEventArgs>> addHandler,
            Action<EventHandler<TEventArgs>> removeHandler,
            Func<object, TEventArgs, TPayload> targetPayloadTransformationFunc,
            Action<TPayload> targetAction)
            where TEventArgs : EventArgs
        {
            if (addHandler is null)
                throw new ArgumentNullException(nameof(addHandler));

            if (removeHandler is null)
                throw new ArgumentNullException(nameof(removeHandler));

            if (targetPayloadTransformationFunc is null)
                throw new ArgumentNullException(nameof(targetPayloadTransformationFunc));

            if (targetAction is null)
                throw new ArgumentNullException(nameof(targetAction));

            // A named local function gives one delegate instance, and that same instance is handed
            // to both addHandler and removeHandler.
            void eventFunction(object sender, TEventArgs eventArgs) =>
                targetAction(targetPayloadTransformationFunc(sender, eventArgs));

            addHandler(eventFunction);

            return new DisposableHandle(() => removeHandler(eventFunction));
        }

        public static IDisposable SubscribeToPropertyValueChange<TSource, TProperty>(
            this TSource source,
            Expression<Func<TSource, TProperty>> propertyExpression,
            Action<TProperty> targetAction)
            where TSource : class, INotifyPropertyChanged
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            if (propertyExpression is null)
                throw new ArgumentNullException(nameof(propertyExpression));

            if (targetAction is null)
                throw new ArgumentNullException(nameof(targetAction));

            // A body that is not a direct property access throws ArgumentException here, before
            // anything is subscribed. Examples are a field, a method call or a converted value.
            var propertyName = propertyExpression.PropertyName();

            // The expression is compiled once per subscription. The getter reads from the captured
            // source, not from the event's sender.
            var propertyGetter = propertyExpression.Compile();

            void onPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
            {
                // string.Equals is ordinal. A notification with a null or empty property name, the
                // convention for "all properties changed", does not invoke targetAction.
                if (string.Equals(eventArgs.PropertyName, propertyName))
                    targetAction(propertyGetter(source));
            }

            source.PropertyChanged += onPropertyChanged;

            return new DisposableHandle(() => source.PropertyChanged -= onPropertyChanged);
        }

        private static PropertyInfo PropertyInfo<TSource, TProperty>(this Expression<Func<TSource, TProperty>> expression)
        {
            if (expression.Body is MemberExpression exprType &&
                exprType.Member is PropertyInfo propInfo)
                return propInfo;

            throw new ArgumentException("Expression is not a Property", nameof(expression));
        }

        private static string PropertyName<TSource, TProperty>(this Expression<Func<TSource, TProperty>> expression)
        {
            return expression.PropertyInfo().Name;
        }
    }
}
