using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;

/// <summary>
/// Extension methods for the Action family of delegates
/// </summary>
public static class ActionExtensions
{
    /// <summary>
    /// Attempts to invoke the source action instance if it none null.
    /// </summary>
    [DebuggerNonUserCode]
    public static void InvokeIfNotNull(this Action action)
    {
        // The delegate arrives as a parameter copy, so an unsubscribe on another thread after this
        // check cannot make it null here.
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Attempts to invoke the source action instance if it none null.
    /// </summary>
    [DebuggerNonUserCode]
    public static void InvokeIfNotNull<T1>(this Action<T1> action, T1 parameter1)
    {
        if (action != null)
        {
            action(parameter1);
        }
    }

    /// <summary>
    /// Attempts to invoke the source action instance if it none null.
    /// </summary>
    [DebuggerNonUserCode]
    public static void InvokeIfNotNull<T1, T2>(this Action<T1, T2> action, T1 parameter1, T2 parameter2)
    {
        if (action != null)
        {
            action(parameter1, parameter2);
        }
    }

    /// <summary>
    /// Attempts to invoke the source action instance if it none null.
    /// </summary>
    [DebuggerNonUserCode]
    public static void InvokeIfNotNull<T1, T2, T3>(this Action<T1, T2, T3> action, T1 parameter1, T2 parameter2, T3 parameter3)
    {
        if (action != null)
        {
            action(parameter1, parameter2, parameter3);
        }
    }
}

/// <summary>
/// Contains methods to extend the functionality of event handler delegates.
/// </summary>
public static class PropertyChangedEventHandlerExtensions
{
    /// <summary>
    /// Compares a backing field with a new value to determine whether to set the value and raise notification that it has changed.
    /// </summary>
    [DebuggerNonUserCode]
    public static void CompareSetRaiseProperty<TProperty>(this PropertyChangedEventHandler notifyPropertyChangedHandler, ref TProperty backingField, TProperty newValue, System.Linq.Expressions.Expression<Func<TProperty>> propertyExpression)
    {
        notifyPropertyChangedHandler.CompareSetRaiseProperty(ref backingField, newValue, null, null, propertyExpression);
    }

    /// <summary>
    /// Compares a backing field with a new value to determine whether to set the value and raise notification that it has changed.
    /// </summary>
    [DebuggerNonUserCode]
    public static void CompareSetRaiseProperty<TProperty>(this PropertyChangedEventHandler notifyPropertyChangedHandler, ref TProperty backingField, TProperty newValue, Action beforeRaisePropertyChanged, System.Linq.Expressions.Expression<Func<TProperty>> propertyExpression)
    {
        notifyPropertyChangedHandler.CompareSetRaiseProperty(ref backingField, newValue, null, beforeRaisePropertyChanged, propertyExpression);
    }

    /// <summary>
    /// Compares a backing field with a new value to determine whether to set the value and raise notification that it has changed.
    /// </summary>
    [DebuggerNonUserCode]
    public static void CompareSetRaiseProperty<TProperty>(this PropertyChangedEventHandler notifyPropertyChangedHandler, ref TProperty backingField, TProperty newValue, Action beforeValueAsignment, Action beforeRaisePropertyChanged, System.Linq.Expressions.Expression<Func<TProperty>> propertyExpression)
    {
        // Static Equals handles nulls and uses any overridden Equals. A reference type without an
        // override compares by reference, so an equal-content new instance still counts as a
        // change. Equal values skip both callbacks and the notice.
        if (Equals(newValue, backingField))
        {
            return;
        }

        // The first callback still sees the old field value. The second sees the new value before
        // listeners are told.
        beforeValueAsignment.InvokeIfNotNull();

        backingField = newValue;

        beforeRaisePropertyChanged.InvokeIfNotNull();

        // With no subscribers the field is still updated and only the notice is skipped.
        notifyPropertyChangedHandler.RaisePropertyChanged(propertyExpression);
    }

    /// <summary>
    /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the specified property.
    /// </summary>
    [DebuggerNonUserCode]
    public static void RaisePropertyChanged<TProperty>(this PropertyChangedEventHandler handler, Expression<Func<TProperty>> propertyExpression)
    {
        if (handler == null)
        {
            return;
        }

        // The body must be a member access on a captured constant, as in "() => this.Name" inside
        // the owning class. A chain like "() => a.B.C" fails the second check.
        var body = propertyExpression.Body as MemberExpression;

        if (body == null)
        {
            throw new ArgumentException("'propertyExpression' should be a member expression");
        }

        var ownerExpression = body.Expression as ConstantExpression;

        if (ownerExpression == null)
        {
            throw new ArgumentException("'propertyExpression' body should be a constant expression");
        }

        // Evaluates the captured constant to recover the owning object, which becomes the event
        // sender.
        var sender = Expression.Lambda(ownerExpression).Compile().DynamicInvoke();

        // Member.Name is used, so fields and properties both give their plain name.
        var args = new PropertyChangedEventArgs(body.Member.Name);

        handler(sender, args);
    }
}
