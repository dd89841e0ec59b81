using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace VelnoLin.Tools.Extensions.NotifyPropertyCanged.Contracts
{
  /// <summary>
  /// Listener to listen for a specific property and raise a different property on the new element.
  /// </summary>
  public interface INotifyPropertyChangedTalkThroughListenerAttachOnly : INotifyPropertyChangedListenerAttachOnly
  {
    /// <summary>
    /// Creates an <see cref="INotifyPropertyChanged"/>-<see cref="Action"/>-combination.
    /// </summary>
    /// <typeparam name="TTalkThroughProperty">The <see cref="Type"/> of the property on which to listen for events.</typeparam>
    /// <param name="element">The element to listen for changes.</param>
    /// <param name="talkThroughExpression">The expression to find the listened on property.</param>
    /// <param name="reraiseElement">The element that raises a <see cref="PropertyChangedEventArgs"/> of the property where this subscription was made for.</param>
    void AttachPassThrough<TTalkThroughProperty>(INotifyPropertyChanged element,
      Expression<Func<TTalkThroughProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement);

    /// <summary>
    /// Creates an <see cref="INotifyPropertyChanged"/>-<see cref="Action"/>-combination.
    /// </summary>
    /// <typeparam name="TOwner">The <see cref="Type"/> of the object that implements <see cref="INotifyPropertyChanged"/>.</typeparam>
    /// <typeparam name="TTalkThroughProperty">The <see cref="Type"/> of the property on which to listen for events.</typeparam>
    /// <param name="element">The element to listen for changes.</param>
    /// <param name="talkThroughExpression">The expression to find the listened on property.</param>
    /// <param name="reraiseElement">The element that raises a <see cref="PropertyChangedEventArgs"/> of the property where this subscription was made for.</param>
    void AttachPassThrough<TOwner, TTalkThroughProperty>(TOwner element,
      Expression<Func<TOwner, TTalkThroughProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement) where TOwner : INotifyPropertyChanged;

    /// <summary>
    /// Creates an <see cref="INotifyPropertyChanged"/>-<see cref="Action"/>-combination.
    /// </summary>
    /// <typeparam name="TListenProperty">The <see cref="Type"/> of the property on which to listen for events.</typeparam>
    /// <typeparam name="TReraiseProperty">The <see cref="Type"/> of the property where this subscription was made for.</typeparam>
    /// <param name="element">The element to listen for changes.</param>
    /// <param name="talkThroughExpression">The expression to find the listened on element.</param>
    /// <param name="reraiseElement">The element that raises a <see cref="PropertyChangedEventArgs"/> of the property where this subscription was made for.</param>
    /// <param name="reraisePropertyExpression">The expression to find the property to reraise.</param>
    void AttachPassThrough<TListenProperty, TReraiseProperty>(INotifyPropertyChanged element,
      Expression<Func<TListenProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement, Expression<Func<TReraiseProperty>> reraisePropertyExpression);

    /// <summary>
    /// Creates an <see cref="INotifyPropertyChanged"/>-<see cref="Action"/>-combination.
    /// </summary>
    /// <typeparam name="TOwner">The <see cref="Type"/> of the object that implements <see cref="INotifyPropertyChanged"/>.</typeparam>
    /// <typeparam name="TListenProperty">The <see cref="Type"/> of the property on which to listen for events.</typeparam>
    /// <typeparam name="TReraiseOwner">The <see cref="Type"/> of the object to reraise that implements <see cref="INotifyPropertyChanged"/>.</typeparam>
    /// <typeparam name="TReraiseProperty">The <see cref="Type"/> of the property where this subscription was made for.</typeparam>
    /// <param name="element">The element to listen for changes.</param>
    /// <param name="talkThroughExpression">The expression to find the listened on element.</param>
    /// <param name="reraiseElement">The element that raises a <see cref="PropertyChangedEventArgs"/> of the property where this subscription was made for.</param>
    /// <param name="reraisePropertyExpression">The expression to find the property to reraise.</param>
    void AttachPassThrough<TOwner, TListenProperty, TReraiseOwner, TReraiseProperty>(TOwner element,
      Expression<Func<TOwner, TListenProperty>> talkThroughExpression, TReraiseOwner reraiseElement, Expression<Func<TReraiseOwner, TReraiseProperty>> reraisePropertyExpression) where TOwner : INotifyPropertyChanged where TReraiseOwner : INotifyPropertyChanged;
  }
}
