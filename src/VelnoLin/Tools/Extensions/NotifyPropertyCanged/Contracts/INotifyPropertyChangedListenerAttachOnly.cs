using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace VelnoLin.Tools.Extensions.NotifyPropertyCanged.Contracts
{
  /// <summary>
  /// Attach-only part of a listener, for callers that may subscribe but not detach.
  /// </summary>
  public interface INotifyPropertyChangedListenerAttachOnly
  {
    /// <summary>
    /// Creates an <see cref="INotifyPropertyChanged"/>-<see cref="Action"/>-combination.
    /// </summary>
    /// <param name="element">The element to listen for changes.</param>
    /// <param name="propertyExpression">The expression to find the listened on property.</param>
    /// <param name="action">The action to execute as soon as the expression was triggered.</param>
    void Attach<TProperty>(INotifyPropertyChanged element, Expression<Func<TProperty>> propertyExpression, Action action);

    /// <summary>
    /// Creates an <see cref="INotifyPropertyChanged"/>-<see cref="Action"/>-combination.
    /// </summary>
    /// <typeparam name="TOwner">The <see cref="Type"/> of the object that implements <see cref="INotifyPropertyChanged"/>.</typeparam>
    /// <typeparam name="TProperty">The <see cref="Type"/> of the property.</typeparam>
    /// <param name="element">The element to listen for changes.</param>
    /// <param name="propertyExpression">The expression to find the listened on property.</param>
    /// <param name="action">The action to execute as soon as the expression was triggered.</param>
    void Attach<TOwner, TProperty>(TOwner element, Expression<Func<TOwner, TProperty>> propertyExpression, Action action) where TOwner : INotifyPropertyChanged;
  }
}
