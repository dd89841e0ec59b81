using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace VelnoLin.Presentation.Common
{
    /// <summary>
    /// AttachedProperty helper to allow PreviewEnter event on a popup control to be handled to run a command.
    /// The popup does not receive the key strokes itself, so we catch them on the application's main window and route them.
    /// </summary>
    public abstract class PopupPreviewEnterEscapeBackspaceHelper
    {
        #region attached properties

        // Using a DependencyProperty as the backing store for ExecuteCommandOnPreviewEnter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ExecuteCommandOnPreviewEnterProperty =
            DependencyProperty.RegisterAttached("ExecuteCommandOnPreviewEnter", typeof(bool), typeof(PopupPreviewEnterEscapeBackspaceHelper), new PropertyMetadata(false, HandleExecuteCommandOnPreviewEnterChanged));

        // Using a DependencyProperty as the backing store for EscapeCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EscapeCommandProperty =
            DependencyProperty.RegisterAttached("EscapeCommand", typeof(System.Windows.Input.ICommand), typeof(PopupPreviewEnterEscapeBackspaceHelper), new PropertyMetadata((object)null));

        // Using a DependencyProperty as the backing store for EnterCommandParameter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EnterCommandParameterProperty =
            DependencyProperty.RegisterAttached("EnterCommandParameter", typeof(object), typeof(PopupPreviewEnterEscapeBackspaceHelper), new PropertyMetadata((object)null));

        // Using a DependencyProperty as the backing store for EscapeCommandParameter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EscapeCommandParameterProperty =
            DependencyProperty.RegisterAttached("EscapeCommandParameter", typeof(object), typeof(PopupPreviewEnterEscapeBackspaceHelper), new PropertyMetadata((object)null));

        public static void SetEscapeCommandParameter(DependencyObject element, object value)
        {
            element.SetValue(EscapeCommandParameterProperty, value);
        }

        public static object GetEscapeCommandParameter(DependencyObject element)
        {
            return element.GetValue(EscapeCommandParameterProperty);
        }

        public static void SetEscapeCommand(DependencyObject element, System.Windows.Input.ICommand value)
        {
            element.SetValue(EscapeCommandProperty, value);
        }

        public static System.Windows.Input.ICommand GetEscapeCommand(DependencyObject element)
        {
            return (System.Windows.Input.ICommand)element.GetValue(EscapeCommandProperty);
        }

        // Using a DependencyProperty as the backing store for EnterCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EnterCommandProperty =
            DependencyProperty.RegisterAttached("EnterCommand", typeof(System.Windows.Input.ICommand), typeof(PopupPreviewEnterEscapeBackspaceHelper), new PropertyMetadata((object)null));

        public static void SetEnterCommandParameter(DependencyObject element, object value)
        {
            element.SetValue(EnterCommandParameterProperty, value);
        }

        public static object GetEnterCommandParameter(DependencyObject element)
        {
            return element.GetValue(EnterCommandParameterProperty);
        }

        public static void SetEnterCommand(DependencyObject element, System.Windows.Input.ICommand value)
        {
            element.SetValue(EnterCommandProperty, value);
        }

        public static System.Windows.Input.ICommand GetEnterCommand(DependencyObject element)
        {
            return (System.Windows.Input.ICommand)element.GetValue(EnterCommandProperty);
        }

        public static void SetExecuteCommandOnPreviewEnter(DependencyObject element, bool value)
        {
            element.SetValue(ExecuteCommandOnPreviewEnterProperty, value);
        }

        public static bool GetExecuteCommandOnPreviewEnter(DependencyObject element)
        {
            return (bool)element.GetValue(ExecuteCommandOnPreviewEnterProperty);
        }

        #endregion attached properties

        #region attached properties handlers

        /// <summary>
        /// Runs only for Popup targets. Setting true registers the popup once; setting false
        /// unregisters it. Registration is what makes the main window's key handler consider it.
        /// </summary>
        private static void HandleExecuteCommandOnPreviewEnterChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var popup = dependencyObject as System.Windows.Controls.Primitives.Popup;
            if (popup == null)
                return;
            if (!(eventArgs.NewValue is bool))
                return;

            // We need to hook in again if the application has restarted
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // Removing before adding keeps exactly one subscription on the main window, so
                // repeated property changes never make a key run its command twice.
                Application.Current.MainWindow.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(MainWindow_PreviewKeyDown);
                Application.Current.MainWindow.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(MainWindow_PreviewKeyDown);
            }

            // cleanup lost Popups that are no longer valid
            var toCleanup = new List<WeakReference<Popup>>();

            // Entries whose popup has been collected are gathered first and removed afterwards,
            // because removing from a List while enumerating it would throw.
            foreach (var element in _lookup)
            {
                Popup pp;
                if (!element.TryGetTarget(out pp))
                    toCleanup.Add(element);
            }

            foreach (var element in toCleanup)
            {
                _lookup.Remove(element);
            }

            // Now check for needed cleanup of existing and add the new one
            var oldElement = _lookup.FirstOrDefault(x => x.TryGetTarget(out var target) && target == popup);
            // A popup not yet registered is added only when the new value is true, so the list
            // never holds a popup that has opted out.
            if (oldElement == null)
            {
                // Do not add a popup with Enter set to false
                if ((bool)eventArgs.NewValue)
                {
                    _lookup.Add(new WeakReference<Popup>(popup));
                }
                return;
            }

            // If oldElement not null and value false removes element
            if (!(bool)eventArgs.NewValue)
            {
                // Already registered and now false: drop it so Enter, Escape and Backspace stop
                // being intercepted for this popup.
                _lookup.Remove(oldElement);
            }
        }

        /// <summary>
        /// Weak references let registered popups be garbage collected; dead entries are pruned on
        /// the next property change.
        /// </summary>
        private static readonly List<System.WeakReference<System.Windows.Controls.Primitives.Popup>> _lookup = new List<System.WeakReference<System.Windows.Controls.Primitives.Popup>>();

        /// <summary>
        /// Handles keys at the main window's tunnelling stage, before focused controls see them. In
        /// each branch only the first open, opted-in popup in registration order reacts, then the
        /// loop stops.
        /// </summary>
        static void MainWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs eventArgs)
        {
            // Backspace only marks the event handled, so the window beneath an open popup never
            // receives it; no command runs.
            if (eventArgs.Key == System.Windows.Input.Key.Back)
            {
                foreach (var element in _lookup)
                {
                    Popup pp;
                    if (element.TryGetTarget(out pp))
                    {
                        if (pp.IsOpen)
                        {
                            if (!GetExecuteCommandOnPreviewEnter(pp))
                                continue;

                            // Handled is set even though nothing is executed; this swallowing is
                            // the whole effect for Backspace.
                            eventArgs.Handled = true;
                            break;
                        }
                    }
                }
            }
            else if (eventArgs.Key == System.Windows.Input.Key.Escape)
            {
                foreach ( var element in _lookup)
                {
                    Popup pp;
                    if (element.TryGetTarget(out pp))
                    {
                        if (pp.IsOpen)
                        {
                            if (!GetExecuteCommandOnPreviewEnter(pp))
                                continue;

                            var command = GetEscapeCommand(pp);
                            // The parameter is read twice, once for CanExecute and once for
                            // Execute; a binding that changes between the reads would give them
                            // different values.
                            if (command != null && command.CanExecute(GetEscapeCommandParameter(pp)))
                            {
                                command.Execute(GetEscapeCommandParameter(pp));
                            }
                            // Escape is consumed whenever an opted-in popup is open, even if there
                            // is no command or CanExecute returned false.
                            eventArgs.Handled = true;
                            break;
                        }
                    }
                }
            }
            else if (eventArgs.Key == System.Windows.Input.Key.Return)
            {
                foreach (var element in _lookup)
                {
                    if (element.TryGetTarget(out var pp))
                    {
                        if (pp.IsOpen)
                        {
                            // check if we are allowed to process this command (ie. this entry help)
                            if (!GetExecuteCommandOnPreviewEnter(pp))
                                continue;

                            var command = GetEnterCommand(pp);
                            if (command != null)
                            {
                                // One parameter value is read and passed to both CanExecute and
                                // Execute, so both calls see the same object.
                                var commandParameter = GetEnterCommandParameter(pp);
                                if (command.CanExecute(commandParameter))
                                {
                                    command.Execute(commandParameter);
                                }
                            }
                            // Enter is swallowed even when no command runs, so the main window
                            // never acts on it while the popup is open.
                            eventArgs.Handled = true;
                            break;
                        }
                    }
                }
            }
        }
        #endregion
    }

}
