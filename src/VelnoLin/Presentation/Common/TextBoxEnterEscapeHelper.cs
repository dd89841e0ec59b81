/*
 * Adds two attached behaviours to TextBox: with CatchEnterEnabled, Return pushes the Text binding
 * to its source, and with CancelOnEscapeEnabled, Escape puts back the text the box had when it
 * last got keyboard focus, kept in a private attached property. Setting either property swaps the
 * same pair of KeyDown and GotKeyboardFocus handlers through WeakEventManager, and those handlers
 * read both flags when they run, so one handler serves both behaviours. Elements other than
 * TextBox are ignored.
 */
namespace VelnoLin.Presentation.Common
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    public static class TextBoxEnterEscapeHelper
    {
        #region fields

        public static readonly DependencyProperty CancelOnEscapeEnabledProperty =
            DependencyProperty.RegisterAttached(
                "CancleOnEscapeEnabled",
                typeof(bool),
                typeof(TextBoxEnterEscapeHelper),
                new PropertyMetadata(false, HandleCancelOnEscapeChanged));

        public static readonly DependencyProperty CatchEnterEnabledProperty =
            DependencyProperty.RegisterAttached(
                "CatchEnterEnabled",
                typeof(bool),
                typeof(TextBoxEnterEscapeHelper),
                new PropertyMetadata(false, HandleCatchEnterEnabledChanged));

        /// <summary>
        /// Holds, per text box, the text captured at its last keyboard focus; it stays null until
        /// HandleGotFocus first stores a value.
        /// </summary>
        private static readonly DependencyProperty BackupValueForEscapeProperty =
            DependencyProperty.RegisterAttached(
                "BackupValueForEscape",
                typeof(string),
                typeof(TextBoxEnterEscapeHelper),
                new PropertyMetadata(null));

        #endregion

        #region

        public static void SetCancelOnEscapeEnabled(UIElement element, bool value)
        {
            element.SetValue(CancelOnEscapeEnabledProperty, value);
        }

        public static bool GetCancelOnEscapeEnabled(UIElement element)
        {
            return (bool)element.GetValue(CancelOnEscapeEnabledProperty);
        }

        public static void SetCatchEnterEnabled(UIElement element, bool value)
        {
            element.SetValue(CatchEnterEnabledProperty, value);
        }

        public static bool GetCatchEnterEnabled(UIElement element)
        {
            return (bool)element.GetValue(CatchEnterEnabledProperty);
        }

        private static void SetBackupValueForEscape(UIElement element, string value)
        {
            element.SetValue(BackupValueForEscapeProperty, value);
        }

        private static string GetBackupValueForEscape(UIElement element)
        {
            return (string)element.GetValue(BackupValueForEscapeProperty);
        }

        #endregion

        #region event handling

        private static void HandleCatchEnterEnabledChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var textBox = dependencyObject as TextBox;
            if (textBox == null)
            {
                return;
            }

            // Guards the cast below; a non-bool new value leaves the handlers as they are.
            if (!(eventArgs.NewValue is bool))
            {
                return;
            }

            //Dispose bestehende handler
            WeakEventManager<TextBox, System.Windows.Input.KeyEventArgs>.RemoveHandler(textBox, "KeyDown", HandleKeyDown);
            // Removing first means that setting the property true again does not attach the
            // handlers a second time; the weak manager also lets the text box be collected without
            // an explicit unhook.
            WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.RemoveHandler(textBox, "GotKeyboardFocus", HandleGotFocus);

            if ((bool)eventArgs.NewValue)
            {
                WeakEventManager<TextBox, System.Windows.Input.KeyEventArgs>.AddHandler(textBox, "KeyDown", HandleKeyDown);
                WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(textBox, "GotKeyboardFocus", HandleGotFocus);
            }
        }

        private static void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs eventArgs)
        {
            TextBox textBox = sender as TextBox;

            if (textBox == null)
            {
                return;
            }

            // UpdateSource pushes the current text to the bound source at once, whatever the
            // binding's update trigger; a text box without a Text binding only has the key marked
            // handled.
            if (eventArgs.Key == System.Windows.Input.Key.Return && TextBoxEnterEscapeHelper.GetCatchEnterEnabled(textBox))
            {
                BindingExpression expression = textBox.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                {
                    expression.UpdateSource();
                }
                // Marking the key handled keeps later handlers along the route that skip handled
                // events from acting on it.
                eventArgs.Handled = true;
            }

            if (eventArgs.Key == System.Windows.Input.Key.Escape && TextBoxEnterEscapeHelper.GetCancelOnEscapeEnabled(textBox))
            {
                if (TextBoxEnterEscapeHelper.GetCancelOnEscapeEnabled(textBox))
                {
                    // Restores the text stored when the box last got keyboard focus, so all edits
                    // since then are dropped.
                    textBox.Text = TextBoxEnterEscapeHelper.GetBackupValueForEscape(textBox);
                }
                eventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Same swap as for CatchEnterEnabled; since both change handlers remove the shared
        /// handlers, the most recent change of either property decides whether they stay attached.
        /// </summary>
        private static void HandleCancelOnEscapeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            TextBox textBox = dependencyObject as TextBox;
            if (textBox == null)
            {
                return;
            }

            if (!(eventArgs.NewValue is bool))
            {
                return;
            }

            //Dispose bestehende handler
            WeakEventManager<TextBox, System.Windows.Input.KeyEventArgs>.RemoveHandler(textBox, "KeyDown", HandleKeyDown);
            WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.RemoveHandler(textBox, "GotKeyboardFocus", HandleGotFocus);

            if ((bool)eventArgs.NewValue)
            {
                WeakEventManager<TextBox, System.Windows.Input.KeyEventArgs>.AddHandler(textBox, "KeyDown", HandleKeyDown);
                WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(textBox, "GotKeyboardFocus", HandleGotFocus);
            }
        }

        private static void HandleGotFocus(object sender, KeyboardFocusChangedEventArgs eventArgs)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            // The backup is taken only when Escape cancelling is on at focus time, so turning it
            // on while the box already has focus leaves the older backup, or null, in place.
            if (TextBoxEnterEscapeHelper.GetCancelOnEscapeEnabled(textBox))
            {
                TextBoxEnterEscapeHelper.SetBackupValueForEscape(textBox, textBox.Text);
            }                       

        }

        #endregion
    }

}
