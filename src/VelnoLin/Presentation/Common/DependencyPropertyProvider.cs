/*
 * Holds one TValue in a Freezable dependency property and passes each change, with its old and new
 * values, to a settable callback.
 */
using System;
using System.Windows;

using VelnoLin.Tools.EventArguments;

namespace VelnoLin.Presentation.Common
{
    public sealed class DependencyPropertyProvider<TValue> : Freezable
    {
        public Action<FenterixValueChangedEventArgs<TValue>> ValueChangedAction { get; set; }

        /// <summary>
        /// The default is default(TValue). Setting an equal value raises no change callback.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                typeof(TValue),
                typeof(DependencyPropertyProvider<TValue>),
                new UIPropertyMetadata(default(TValue), OnValuePropertyChanged));

        public TValue Value
        {
            get { return (TValue)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Freezable calls this to make new instances, for example when cloning.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DependencyPropertyProvider<TValue>();
        }

        /// <summary>
        /// This is the static callback registered in the metadata. It casts the sender back to this
        /// type and wraps the boxed old and new values as typed arguments.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            ((DependencyPropertyProvider<TValue>)dependencyObject).OnValuePropertyChanged(new FenterixValueChangedEventArgs<TValue>((TValue)eventArgs.OldValue, (TValue)eventArgs.NewValue));
        }

        private void OnValuePropertyChanged(FenterixValueChangedEventArgs<TValue> eventArgs)
        {
            // If no action is set, changes are ignored.
            ValueChangedAction?.Invoke(eventArgs);
        }
    }
}
