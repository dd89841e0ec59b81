namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// Actions run when the property selected by the expression raises PropertyChanged. The
    /// expression only identifies the property name.
    /// </summary>
    public interface INotifyPropertyChangedListenerAttachOnly
    {
        /// <summary>
        /// Attaches a listener to the specified element and <see cref="INotifyPropertyChanged.PropertyChanged"/> action.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="action">The action to execute.</param>
        void Attach<TProperty>(INotifyPropertyChanged element, Expression<Func<TProperty>> propertyExpression, Action action);

        /// <summary>
        /// Attaches the specified action to the specified element and <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <typeparam name="TOwner">The type of the owner.</typeparam>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="propertyExpression">The property.</param>
        /// <param name="action">The action to execute.</param>
        void Attach<TOwner, TProperty>(TOwner element, Expression<Func<TOwner, TProperty>> propertyExpression, Action action) where TOwner : INotifyPropertyChanged;
    }
}
