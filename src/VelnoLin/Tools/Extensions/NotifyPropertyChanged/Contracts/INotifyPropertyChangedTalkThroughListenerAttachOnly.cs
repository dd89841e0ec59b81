namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// Pass-through listening re-raises a property change of one element as a change on
    /// reraiseElement. The overloads choose which property is reported.
    /// </summary>
    public interface INotifyPropertyChangedTalkThroughListenerAttachOnly : INotifyPropertyChangedListenerAttachOnly
    {
        /// <summary>
        /// Attaches a pass-through listener to the specified element and <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <typeparam name="TTalkThroughProperty">The type of the talk through property.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="talkThroughExpression">The expression pointing to the property to talk through.</param>
        /// <param name="reraiseElement">The element to reraise the notification through.</param>
        void AttachPassThrough<TTalkThroughProperty>(INotifyPropertyChanged element, Expression<Func<TTalkThroughProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement);

        /// <summary>
        /// Attaches a pass-through listener to the specified element and <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <typeparam name="TOwner">The type of the owner element.</typeparam>
        /// <typeparam name="TTalkThroughProperty">The type of the talk through property.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="talkThroughExpression">The expression pointing to the property to talk through.</param>
        /// <param name="reraiseElement">The element to reraise the notification through.</param>
        void AttachPassThrough<TOwner, TTalkThroughProperty>(TOwner element, Expression<Func<TOwner, TTalkThroughProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement) where TOwner : INotifyPropertyChanged;

        /// <summary>
        /// Attaches a pass-through listener to the specified element and <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <typeparam name="TListenProperty">The type of the listen property.</typeparam>
        /// <typeparam name="TReraiseProperty">The type of the reraise property.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="talkThroughExpression">The expression pointing to the property to talk through.</param>
        /// <param name="reraiseElement">The element to reraise the notification through.</param>
        /// <param name="reraisePropertyExpression">The expression pointing to the property to ask for, when the property has been changed.
        /// This property value is reraised as value within the newly generated <see cref="PropertyChangedEventArgs"/>.</param>
        void AttachPassThrough<TListenProperty, TReraiseProperty>(INotifyPropertyChanged element, Expression<Func<TListenProperty>> talkThroughExpression, INotifyPropertyChanged reraiseElement, Expression<Func<TReraiseProperty>> reraisePropertyExpression);

        /// <summary>
        /// Attaches a pass-through listener to the specified element and <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <typeparam name="TOwner">The type of the owner element.</typeparam>
        /// <typeparam name="TListenProperty">The type of the listen property.</typeparam>
        /// <typeparam name="TReraiseOwner">The type of the reraise owner element.</typeparam>
        /// <typeparam name="TReraiseProperty">The type of the reraise property.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="talkThroughExpression">The expression pointing to the property to talk through.</param>
        /// <param name="reraiseElement">The element to reraise the notification through.</param>
        /// <param name="reraisePropertyExpression">The expression pointing to the property to ask for, when the property has been changed.
        /// This property value is reraised as value within the newly generated <see cref="PropertyChangedEventArgs"/>.</param>
        void AttachPassThrough<TOwner, TListenProperty, TReraiseOwner, TReraiseProperty>(TOwner element, Expression<Func<TOwner, TListenProperty>> talkThroughExpression, TReraiseOwner reraiseElement, Expression<Func<TReraiseOwner, TReraiseProperty>> reraisePropertyExpression) where TOwner : INotifyPropertyChanged
                                                                                                                                                                                                  where TReraiseOwner : INotifyPropertyChanged;
    }
}
