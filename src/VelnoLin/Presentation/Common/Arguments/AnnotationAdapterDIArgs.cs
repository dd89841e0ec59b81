namespace VelnoLin.Presentation.Common.Arguments
{
    using VelnoLin.Presentation.Common.Contracts.Text;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using System;

    /// <summary>
    /// The DI Arguments for the <see cref="Contracts.Text.IAnnotationAdapter"/>.
    /// </summary>
    public class AnnotationAdapterDIArgs 
    {
        /// <summary>
        /// The factories are stored as given, without null checks, and are only invoked by whoever
        /// reads them.
        /// </summary>
        private readonly Func<INotifyPropertyChangedListener>  _notifyPropertyChangedListenerFactory;
        private readonly Func<IFenterixEventAggregator>             _eventAggregatorFactory;
        private readonly Func<ITextInputProvider>              _textInputProviderFactory;
        /// <summary>
        /// Gathers factories for the annotation adapter's dependencies into one constructor
        /// argument, so each consumer can create fresh instances when it needs them rather than
        /// receiving instances built up front.
        /// </summary>
        public AnnotationAdapterDIArgs(
            Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory, 
            Func<IFenterixEventAggregator> eventAggregatorFactory, 
            Func<ITextInputProvider> textInputProviderFactory)
        {
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            _eventAggregatorFactory = eventAggregatorFactory;
            _textInputProviderFactory = textInputProviderFactory;
        }

        /// <summary>
        /// Performs type resolution to provide the registered <see cref="IFenterixEventAggregator"/>.
        /// </summary>
        public Func<IFenterixEventAggregator> EventAggregatorFactory => _eventAggregatorFactory;

        /// <summary>
        /// Performs type resolution to provide the registered <see cref="INotifyPropertyChangedListener"/>.
        /// </summary>
        public Func<INotifyPropertyChangedListener> NotifyPropertyChangedListenerFactory => _notifyPropertyChangedListenerFactory;

        /// <summary>
        /// Performs type resolution to provide the registered <see cref="ITextInputProvider"/>.
        /// </summary>
        public Func<ITextInputProvider> TextInputProviderFactory => _textInputProviderFactory;
    }
}
