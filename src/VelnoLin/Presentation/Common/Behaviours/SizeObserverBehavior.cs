/*
 * Mirrors the attached FrameworkElement's size into bindable dependency properties, optionally
 * debouncing the updates. On attach it creates a stopped timer and listens for Loaded and
 * SizeChanged. Each size report stores the latest size under a lock, then either pushes it at once
 * or restarts the timer for UpdateDelayMs. Timer callbacks are marshalled to the Dispatcher, where
 * the stored size is copied into ObservedSize, ObservedWidth and ObservedHeight. The timer exists
 * only between OnAttached and OnDetaching.
 */
namespace VelnoLin.Presentation.Common.Behaviours
{
    using VelnoLin.Tools.Extensions.Logging;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Interactivity;

    public class SizeObserverBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty ObservedWidthProperty = 
            DependencyProperty.Register(nameof(ObservedWidth), typeof(double), typeof(SizeObserverBehavior)); 
        public static readonly DependencyProperty ObservedHeightProperty = 
            DependencyProperty.Register(nameof(ObservedHeight), typeof(double), typeof(SizeObserverBehavior)); 
        public static readonly DependencyProperty ObservedSizeProperty = 
            DependencyProperty.Register(nameof(ObservedSize), typeof(Size), typeof(SizeObserverBehavior)); 
        /// <summary>
        /// No default metadata is given, so this is 0 unless set, and sizes are then applied
        /// synchronously.
        /// </summary>
        public static readonly DependencyProperty UpdateDelayMsProperty = 
            DependencyProperty.Register(nameof(UpdateDelayMs), typeof(int), typeof(SizeObserverBehavior));

        private static readonly ILogger _staticLogger = LoggerService.GetInstance().GetLogger(typeof(SizeObserverBehavior));

        /// <summary>
        /// Guards _observedSize, which HandleSizeChanged writes and ApplyObservedSize reads.
        /// </summary>
        private readonly object _observedSizeLock;
        private Size _observedSize;
        private Timer _timer;

        public double ObservedWidth
        {
            get { return (double)GetValue(ObservedWidthProperty); }
            set { SetValue(ObservedWidthProperty, value); }
        }

        public double ObservedHeight
        {
            get { return (double)GetValue(ObservedHeightProperty); }
            set { SetValue(ObservedHeightProperty, value); }
        }

        public Size ObservedSize
        {
            get { return (Size)GetValue(ObservedSizeProperty); }
            set { SetValue(ObservedSizeProperty, value); }
        }

        public int UpdateDelayMs
        {
            get { return (int)GetValue(UpdateDelayMsProperty); }
            set { SetValue(UpdateDelayMsProperty, value); }
        }

        public SizeObserverBehavior()
        {
            _observedSizeLock = new object();
        }

        private void OnTimerElapsed(object state) => UpdateProperties();

        protected override void OnAttached()
        {
            base.OnAttached();

            // A due time and period of -1 create the timer stopped; only HandleSizeChanged starts
            // it, through Change.
            _timer = new Timer(OnTimerElapsed, null, -1, -1);
            AssociatedObject.SizeChanged += OnFrameworkElementSizeChanged;
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SizeChanged -= OnFrameworkElementSizeChanged;
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            _timer.Dispose();
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            HandleSizeChanged(new Size(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight));
        }

        private void OnFrameworkElementSizeChanged(object sender, SizeChangedEventArgs eventArgs)
        {
            // Resizes before Loaded are ignored, because the Loaded handler reports ActualWidth
            // and ActualHeight at that point.
            if (!AssociatedObject.IsLoaded) return;

            HandleSizeChanged(eventArgs.NewSize);
        }

        private void HandleSizeChanged(Size newSize)
        {
            lock (_observedSizeLock)
            {
                _observedSize = newSize;
            }

            // Each call restarts the one-shot countdown. With UpdateDelayMs 200, resizes 50 ms
            // apart give a single update 200 ms after the last one.
            if (UpdateDelayMs != 0)
                _timer.Change(UpdateDelayMs, -1);
            else
                UpdateProperties();
        }

        private void ApplyObservedSize()
        {
            Size observedSize;
            lock (_observedSizeLock)
            {
                observedSize = _observedSize;
            }

            ObservedSize = observedSize;
            ObservedWidth = observedSize.Width;
            ObservedHeight = observedSize.Height;
        }

        private void UpdateProperties()
        {
            var updateProperties = new Action(ApplyObservedSize);

            // Timer callbacks run on a thread-pool thread, but dependency properties must be set
            // on the Dispatcher thread, so those calls are queued with BeginInvoke.
            if (Dispatcher.CheckAccess())
                updateProperties();
            else
                Dispatcher.BeginInvoke(updateProperties);
        }
    }
}
