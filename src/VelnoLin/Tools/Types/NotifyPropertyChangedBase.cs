using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Base of the models and view models that report their property changes. The handlers are kept in a
    /// <see cref="FenterixPropertyChangedMulticastDelegate"/>: it holds each subscriber weakly, adds the same
    /// handler only once, and a failing handler does not stop the others.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with a do-nothing handler at its head, so it is never null and removing a handler never
        /// removes the head.
        /// </summary>
        private FenterixPropertyChangedMulticastDelegate _propertyChanged = FenterixPropertyChangedMulticastDelegate.Empty;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged = FenterixPropertyChangedMulticastDelegate.CombineUnique(_propertyChanged, value); }
            remove { _propertyChanged = FenterixPropertyChangedMulticastDelegate.Remove(_propertyChanged, value); }
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged for the calling property, when the new value differs.
        /// </summary>
        [DebuggerNonUserCode]
        protected void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, [CallerMemberName] string propertyName = null)
        {
            _propertyChanged.CompareSetRaiseProperty(ref backingField, newValue, null, null, propertyName, null, this);
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged for the property, when the new value differs;
        /// <paramref name="onValueChanged"/> runs after the handlers.
        /// </summary>
        [DebuggerNonUserCode]
        protected void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, Expression<Func<TProperty>> propertyExpression, Action onValueChanged = null)
        {
            _propertyChanged.CompareSetRaiseProperty(ref backingField, newValue, null, null, propertyExpression, onValueChanged, this);
        }

        /// <summary>
        /// As above; <paramref name="beforeRaisePropertyChanged"/> runs after the field is set and before the handlers.
        /// </summary>
        [DebuggerNonUserCode]
        protected void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, Action beforeRaisePropertyChanged, Expression<Func<TProperty>> propertyExpression)
        {
            _propertyChanged.CompareSetRaiseProperty(ref backingField, newValue, null, beforeRaisePropertyChanged, propertyExpression, null, this);
        }

        /// <summary>
        /// As above; <paramref name="beforeValueAsignment"/> runs while the field still holds the old value,
        /// <paramref name="afterRaisePropertyChanged"/> after the handlers. The notice names
        /// <paramref name="sender"/> as its sender, or this object when it is null.
        /// </summary>
        [DebuggerNonUserCode]
        protected void CompareSetRaiseProperty<TProperty>(ref TProperty backingField, TProperty newValue, Action beforeValueAsignment, Action beforeRaisePropertyChanged, Expression<Func<TProperty>> propertyExpression, Action afterRaisePropertyChanged = null, object sender = null)
        {
            _propertyChanged.CompareSetRaiseProperty(ref backingField, newValue, beforeValueAsignment, beforeRaisePropertyChanged, propertyExpression, afterRaisePropertyChanged, sender ?? this);
        }

        /// <summary>
        /// Raises PropertyChanged for the property that the expression (such as () => Name) names.
        /// </summary>
        [DebuggerNonUserCode]
        protected void RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            _propertyChanged.RaisePropertyChanged(propertyExpression, this);
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        [DebuggerNonUserCode]
        protected void RaisePropertyChanged(string propertyName)
        {
            _propertyChanged.RaisePropertyChanged(propertyName, this);
        }
    }
}
