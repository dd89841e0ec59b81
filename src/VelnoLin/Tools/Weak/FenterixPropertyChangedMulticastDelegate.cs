/*
 * Raises property-changed notifications through a multicast delegate base whose handlers take a
 * sender and PropertyChangedEventArgs. The CompareSetRaiseProperty overloads compare the new value
 * with the backing field and return without effect when they are equal. On a change they run an
 * optional hook, assign the field, run a second hook, raise the event and, in the longer
 * overloads, run a final hook. Raising builds the event arguments from a property name, taken from
 * a member expression or a plain string, and passes them with the target as sender to InvokeSafe.
 */
using System.ComponentModel;
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Weak
{
    public class FenterixPropertyChangedMulticastDelegate : WeakMulticastDelegateOfType<FenterixPropertyChangedMulticastDelegate>
    {
        public FenterixPropertyChangedMulticastDelegate(Delegate realDelegate) : base(realDelegate)
        {
        }

        /// <summary>
        /// The getter runs on every read, calling CombineUnique with a null first argument and a
        /// fresh no-op handler of the sender and arguments shape.
        /// </summary>
        public static FenterixPropertyChangedMulticastDelegate Empty => CombineUnique(null, new Action<object, PropertyChangedEventArgs>((s, e) =>
        {
        }));

        [DebuggerNonUserCode]
        public void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, Expression<Func<TProperty>> propertyExpression, object target)
        {
            // Forwards with both hooks null, so only comparison, assignment and raising happen.
            CompareSetRaiseProperty(ref backingField, newValue, null, null, propertyExpression, target);
        }

        [DebuggerNonUserCode]
        public void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, Action beforeRaisePropertyChanged, Expression<Func<TProperty>> propertyExpression, object target)
        {
            CompareSetRaiseProperty(ref backingField, newValue, null, beforeRaisePropertyChanged, propertyExpression, target);
        }

        [DebuggerNonUserCode]
        public void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, Action beforeValueAsignment, Action beforeRaisePropertyChanged, Expression<Func<TProperty>> propertyExpression, object target)
        {
            // Static object.Equals treats two nulls as equal, so setting 5 over 5, or null over
            // null, skips hooks, assignment and the event.
            if (!Equals(newValue, backingField))
            {
                // This hook still sees the old value in backingField; the next hook sees the new
                // one.
                beforeValueAsignment.InvokeIfNotNull();

                backingField = newValue;

                beforeRaisePropertyChanged.InvokeIfNotNull();

                RaisePropertyChanged(propertyExpression, target);
            }
        }

        [DebuggerNonUserCode]
        public void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, Action beforeValueAsignment, Action beforeRaisePropertyChanged, Expression<Func<TProperty>> propertyExpression, Action afterRaisePropertyChanged, object target)
        {
            if (!Equals(newValue, backingField))
            {
                beforeValueAsignment.InvokeIfNotNull();

                backingField = newValue;

                beforeRaisePropertyChanged.InvokeIfNotNull();

                RaisePropertyChanged(propertyExpression, target);

                // This hook runs only after every handler has been invoked.
                afterRaisePropertyChanged.InvokeIfNotNull();
            }
        }

        [DebuggerNonUserCode]
        public void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, Action beforeValueAsignment, Action beforeRaisePropertyChanged, string propName, Action afterRaisePropertyChanged, object target)
        {
            if (!Equals(newValue, backingField))
            {
                beforeValueAsignment.InvokeIfNotNull();

                backingField = newValue;

                beforeRaisePropertyChanged.InvokeIfNotNull();

                // The name is used as given; it is not checked against any real property.
                RaisePropertyChanged(propName, target);

                afterRaisePropertyChanged.InvokeIfNotNull();
            }
        }

        [DebuggerNonUserCode]
        public void RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression, object target)
        {
            // Only a member access body is accepted; for () => Name.Length the outermost member
            // wins, so the raised name is "Length".
            if (!(propertyExpression.Body is MemberExpression memberExpression))
                throw new FenterixInvalidArgumentException("'propertyExpression' should be a member expression");

            var propertyChangedArgs = new PropertyChangedEventArgs(memberExpression.Member.Name);

            // The array order supplies the target as sender first and the arguments second.
            InvokeSafe(new object[] { target, propertyChangedArgs });
        }

        [DebuggerNonUserCode]
        public void RaisePropertyChanged(string propName, object target)
        {
            var onPropertyChangedArgs = new PropertyChangedEventArgs(propName);

            InvokeSafe(new object[] { target, onPropertyChangedArgs });
        }
    }
}
