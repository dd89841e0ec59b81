namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts
{
    using System.ComponentModel;

    /// <summary>
    /// This extends the attach-only listener with detaching, so code that holds only the
    /// attach-only interface cannot remove subscriptions.
    /// </summary>
    public interface INotifyPropertyChangedListener : INotifyPropertyChangedListenerAttachOnly
    {
        /// <summary>
        /// Detaches previously attached events and properties from the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        void Detach(INotifyPropertyChanged element);

        /// <summary>
        /// Detaches all attached events and properties formerly attached to <see cref="INotifyPropertyChanged"/> elements.
        /// </summary>
        void DetachAll();
    }
}
