/*
 * Shows a value that arrives asynchronously: setting ValueTask starts AssignValueTaskAsync, which
 * resets the state, races the task against cancellation, and then publishes the task's result to
 * Value or the thrown exception to Exception. HasException is derived from Exception by a property
 * callback. A newer ValueTask cancels the shared _cts, so an earlier, slower task cannot overwrite
 * newer state. SpinnerTemplate, HiddenTemplate and ShowContent are only stored; this class never
 * reads them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools;

namespace VelnoLin.Presentation.Controls
{
    public class BusyLoadingContentControl : ContentControl
    {
        /// <summary>
        /// Belongs to the latest ValueTask; each assignment cancels it before replacing it, so any
        /// earlier await learns it is stale.
        /// </summary>
        private CancellationTokenSource _cts;

        public static readonly DependencyProperty HasValueProperty =
            DependencyProperty.Register(nameof(HasValue), typeof(bool), typeof(BusyLoadingContentControl),
                new PropertyMetadata(false));

        public bool HasValue
        {
            get => (bool)GetValue(HasValueProperty);
            set => SetValue(HasValueProperty, value);
        }

        /// <summary>
        /// Read-only key, so only this class can change HasException, and it does so through the
        /// Exception callback.
        /// </summary>
        private static readonly DependencyPropertyKey HasExceptionPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(HasException), typeof(bool), typeof(BusyLoadingContentControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty HasExceptionProperty = HasExceptionPropertyKey.DependencyProperty;

        public bool HasException
        {
            get => (bool)GetValue(HasExceptionProperty);
            private set => SetValue(HasExceptionPropertyKey, value);
        }

        /// <summary>
        /// Every change to Exception updates HasException: non-null sets it true, null sets it
        /// false.
        /// </summary>
        public static readonly DependencyProperty ExceptionProperty =
            DependencyProperty.Register(
                nameof(Exception),
                typeof(Exception),
                typeof(BusyLoadingContentControl),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = (obj, arg) => ((BusyLoadingContentControl)obj).HasException = arg.NewValue != null
                });

        public Exception Exception
        {
            get => (Exception)GetValue(ExceptionProperty);
            set => SetValue(ExceptionProperty, value);
        }

        public static readonly DependencyProperty ExceptionTemplateProperty =
            DependencyProperty.Register(
                nameof(ExceptionTemplate),
                typeof(ControlTemplate),
                typeof(BusyLoadingContentControl),
                new PropertyMetadata());

        public ControlTemplate ExceptionTemplate
        {
            get => (ControlTemplate)GetValue(ExceptionTemplateProperty);
            set => SetValue(ExceptionTemplateProperty, value);
        }

        public static readonly DependencyProperty ShowContentProperty =
            DependencyProperty.Register(nameof(ShowContent), typeof(bool), typeof(BusyLoadingContentControl),
                new PropertyMetadata(true));
        
        public bool ShowContent
        {
            get => (bool)GetValue(ShowContentProperty);
            set => SetValue(ShowContentProperty, value);
        }

        public static readonly DependencyProperty SpinnerTemplateProperty =
            DependencyProperty.Register(
                nameof(SpinnerTemplate),
                typeof(ControlTemplate),
                typeof(BusyLoadingContentControl),
                new PropertyMetadata());

        public ControlTemplate SpinnerTemplate
        {
            get => (ControlTemplate)GetValue(SpinnerTemplateProperty);
            set => SetValue(SpinnerTemplateProperty, value);
        }

        public static readonly DependencyProperty HiddenTemplateProperty =
            DependencyProperty.Register(
                nameof(HiddenTemplate),
                typeof(ControlTemplate),
                typeof(BusyLoadingContentControl),
                new PropertyMetadata());

        public ControlTemplate HiddenTemplate
        {
            get => (ControlTemplate)GetValue(HiddenTemplateProperty);
            set => SetValue(HiddenTemplateProperty, value);
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(BusyLoadingContentControl),
                new PropertyMetadata());

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ValueTaskProperty = DependencyProperty.Register(
            nameof(ValueTask),
            typeof(Task),
            typeof(BusyLoadingContentControl),
            new FrameworkPropertyMetadata() { PropertyChangedCallback = OnValueTaskChanged });

        public Task ValueTask
        {
            get => (Task)GetValue(ValueTaskProperty);
            set => SetValue(ValueTaskProperty, value);
        }

        /// <summary>
        /// Runs on every change, including a change to null; the async void call returns at its
        /// first await, so the setter does not wait.
        /// </summary>
        private static void OnValueTaskChanged(object obj, DependencyPropertyChangedEventArgs eventArgs)
        {
            var instance = (BusyLoadingContentControl)obj;
            var value = (Task)eventArgs.NewValue;

            instance.AssignValueTaskAsync(value);
        }

        /// <summary>
        /// Makes the theme look up a default style keyed by this type rather than by
        /// ContentControl.
        /// </summary>
        static BusyLoadingContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyLoadingContentControl), new FrameworkPropertyMetadata(typeof(BusyLoadingContentControl)));
        }

        /// <summary>
        /// Being async void, any exception rethrown below reaches the synchronization context, not
        /// the caller.
        /// </summary>
        private async void AssignValueTaskAsync(Task task)
        {
            // Cancelling before the null check means that clearing ValueTask also abandons any
            // pending wait.
            _cts?.Cancel();
            _cts = null;

            // A null task counts as loaded with no value; Exception is left as it was.
            if (task == null)
            {
                HasValue = true;
                Value = null;
                return;
            }

            _cts = new CancellationTokenSource();
            // The other side of the race; it is tied to the token's wait handle, which cancelling
            // _cts signals.
            var waitTask = _cts.Token.WaitHandle.GetWaitTask(-1);
            // Captured locally because later calls replace _cts.
            var token = _cts.Token;

            // Cleared before awaiting so bindings show the loading state.
            HasValue = false;
            Exception = null;
            Value = null;

            try
            {
                // Resuming on the captured context keeps the property sets after the await on the
                // UI thread.
                var whenAny = Task.WhenAny(waitTask, task).ConfigureAwait(continueOnCapturedContext: true);
                var result = await whenAny;

                // WhenAny returns the task that finished. For example, A is assigned and then B;
                // when A completes later, A's token is already cancelled, so A returns and B's
                // state stands.
                if (result != task || token.IsCancellationRequested)
                    return;

                HasValue = true;
                // Result exists only on Task<T>, so it is found by reflection; a Task<int>
                // completed with 5 gives a boxed 5. HasValue is already true if reading it then
                // throws.
                var propInfo = task.GetType().GetProperty(nameof(Task<object>.Result));
                // A plain Task has no Result to read, so its completion is observed directly; a
                // faulted or cancelled task throws into the catch below.
                if (propInfo == null)
                    task.GetAwaiter().GetResult();
                // For a faulted Task<T>, GetValue wraps the failure in a
                // TargetInvocationException, which is what lands in Exception.
                Value = propInfo?.GetValue(task);
            }
            catch (Exception e)
            {
                Exception = e;

                // With no ExceptionTemplate to show the error, it is rethrown out of the async
                // void method.
                if (ExceptionTemplate == null)
                    throw;
            }
        }
    }
}
