/*
 * Forwards property-change notifications from one object to another. Each AttachPassThrough
 * overload checks that the source and the target are different objects, then uses the base Attach
 * to listen to a property of the source. When that property changes, the callback re-raises
 * PropertyChanged on the target, under either the same property name or a separately given one. It
 * does so by finding the target's private event backing field through reflection and calling its
 * handlers directly. All attach calls run under one lock per listener.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Properties;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged
{
    public class NotifyPropertyChangedTalkThroughListener : NotifyPropertyChangedListener, INotifyPropertyChangedTalkThroughListener
    {
        /// <summary>
        /// Private per-instance lock object. Only attach calls on this listener are serialised;
        /// other code cannot lock on it.
        /// </summary>
        private readonly object _syncLock;

        #region CTOR

        /// <inheritdoc />
        public NotifyPropertyChangedTalkThroughListener() => _syncLock = new object();

        #endregion

        #region Methods

        /// <inheritdoc />
        public void AttachPassThrough<TTalkThroughProperty>(INotifyPropertyChanged element, Expression<Func<TTalkThroughProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement)
            => ExecuteLockedAction(() =>
            {
                ThrowExceptionOnFailedSanityCheck(element, reraiseElement);
                // The raised name comes from the listened expression, so the target reports the
                // same property name as the source. The name is read inside the callback, so it is
                // resolved each time a change is forwarded.
                Attach(element, talkThroughExpression, () => ReRaisePropertyChangedForListenTalkThroughProperty(reraiseElement, talkThroughExpression.GetPropertyName()));
            });

        /// <inheritdoc />
        public void AttachPassThrough<TOwner, TTalkThroughProperty>(TOwner element, Expression<Func<TOwner, TTalkThroughProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement)
            where TOwner : INotifyPropertyChanged
            => ExecuteLockedAction(() =>
            {
                ThrowExceptionOnFailedSanityCheck(element, reraiseElement);
                Attach(element, talkThroughExpression, () => ReRaisePropertyChangedForListenTalkThroughProperty(reraiseElement, talkThroughExpression.GetPropertyName()));
            });

        public void AttachPassThrough<TListenProperty, TReraiseProperty>(INotifyPropertyChanged element, Expression<Func<TListenProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement, Expression<Func<TReraiseProperty>> reraisePropertyExpression)
            => ExecuteLockedAction(() =>
            {
                ThrowExceptionOnFailedSanityCheck(element, reraiseElement);
                // The target raises the name from reraisePropertyExpression instead. For example,
                // a change to the source's Name can surface on the target as DisplayName.
                Attach(element, talkThroughExpression, () => ReRaisePropertyChangedForListenTalkThroughProperty(reraiseElement, reraisePropertyExpression.GetPropertyName()));
            });

        public void AttachPassThrough<TOwner, TListenProperty, TReraiseOwner, TReraiseProperty>(TOwner element, Expression<Func<TOwner, TListenProperty>> talkThroughExpression, TReraiseOwner reraiseElement, Expression<Func<TReraiseOwner, TReraiseProperty>> reraisePropertyExpression)
            where TOwner : INotifyPropertyChanged
            where TReraiseOwner : INotifyPropertyChanged
            => ExecuteLockedAction(() =>
            {
                ThrowExceptionOnFailedSanityCheck(element, reraiseElement);
                Attach(element, talkThroughExpression, () => ReRaisePropertyChangedForListenTalkThroughProperty(reraiseElement, reraisePropertyExpression.GetPropertyName()));
            });

        private static void ThrowExceptionOnFailedSanityCheck(object element, object reraiseElement)
        {
            // The check compares references only, so two distinct objects of the same type pass.
            if (!ReferenceEquals(element, reraiseElement)) return;

            // Both arguments are the same object here, so the template receives the same type name
            // twice.
            throw new FenterixNotAllowedException(string.Format(ExceptionResources.NotifyPropertyChangedTalkThroughElemtsAreEquals_Template, element.GetType().FullName, reraiseElement.GetType().FullName));
        }

        private static void CallMulticastDelegate(object eventDelegate, object notifyPropertyChangedElement, object talkThroughPropertyName)
        {
            if (eventDelegate == null) return;

            var multiCastDelegate = eventDelegate as Delegate;

            if (multiCastDelegate == null) return;

            // GetInvocationList returns a snapshot array. Handlers added or removed while the loop
            // runs do not change which ones are called.
            var copiedDelegate = multiCastDelegate.GetInvocationList();

            foreach (var @delegate in copiedDelegate)
            {
                // Each handler is called through reflection with the target as sender and its own
                // new event-args instance.
                @delegate.Method.Invoke(@delegate.Target, new object[] { notifyPropertyChangedElement, new PropertyChangedEventArgs((string)talkThroughPropertyName) });
            }
        }

        private static FieldInfo GetFieldInfo(Type eventBasedType)
        {
            if (eventBasedType == null)
            {
                return null;
            }

            // GetFields without DeclaredOnly does not return private fields declared on base
            // classes, so the method climbs BaseType by recursion. The first non-public instance
            // field of either delegate type wins.
            var fieldInfo = eventBasedType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                                          .FirstOrDefault(i => i.FieldType == typeof(FenterixPropertyChangedMulticastDelegate) || i.FieldType == typeof(PropertyChangedEventHandler));

            if (fieldInfo != null)
            {
                return fieldInfo;
            }

            // The recursion ends with null once BaseType is null past System.Object.
            return GetFieldInfo(eventBasedType.BaseType);
        }

        private void ReRaisePropertyChangedForListenTalkThroughProperty(INotifyPropertyChanged notifyPropertyChangedElement, string talkThroughPropertyName)
        {
            var fieldInfo = GetFieldInfo(notifyPropertyChangedElement.GetType());

            // A target with no matching backing field is silently skipped, so nothing is raised.
            if (fieldInfo == null)
            {
                return;
            }

            // The field holds null when no handler is subscribed.
            var eventDelegate = fieldInfo.GetValue(notifyPropertyChangedElement);

            // Cases are tested in order, so the specialised delegate type gets its own path before
            // the general MulticastDelegate case. A null value matches neither case, and nothing
            // happens.
            switch (eventDelegate)
            {
                case FenterixPropertyChangedMulticastDelegate restrictedDelegate:
                    restrictedDelegate.InvokeSafe(notifyPropertyChangedElement, new PropertyChangedEventArgs(talkThroughPropertyName));
                    break;
                case MulticastDelegate multiCastDelegate:
                    CallMulticastDelegate(multiCastDelegate, notifyPropertyChangedElement, talkThroughPropertyName);
                    break;
            }
        }

        private void ExecuteLockedAction(Action executeAction)
        {
            var lockTaken = false;
            try
            {
                // Passing lockTaken by reference lets the finally block release the monitor only
                // if Enter actually acquired it, even when Enter itself throws.
                Monitor.Enter(_syncLock, ref lockTaken);

                executeAction.InvokeIfNotNull();

            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_syncLock);
                }
            }

        }
        #endregion
    }
}
