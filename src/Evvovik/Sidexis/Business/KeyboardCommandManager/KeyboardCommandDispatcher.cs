using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Evvovik.Business.KeyboardCommandManager.Contracts;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

namespace Evvovik.Sidexis.Business.KeyboardCommandManager
{
    /// <summary>
    /// Listens to the key presses of every window of the application and hands each to the bindings registered for
    /// its key and modifiers: High before Normal, the latest registration first within a priority, until one marks
    /// the press handled. A binding runs only when its CanExecute allows it for the modal state and the focus.
    /// </summary>
    public class KeyboardCommandDispatcher : IKeyboardCommandDispatcher
    {
        private readonly object _lock = new object();
        private readonly List<KeyboardCommandBindingItem> _bindings = new List<KeyboardCommandBindingItem>();

        public KeyboardCommandDispatcher()
        {
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown));
        }

        public void RegisterKeyboardCommand(KeyboardCommandBindingItem keyboardCommandBindingItem)
        {
            lock (_lock)
            {
                _bindings.Add(keyboardCommandBindingItem);
            }
        }

        public void DeRegisterKeyboardCommand(KeyboardCommandBindingItem keyboardCommandBindingItem)
        {
            lock (_lock)
            {
                _bindings.Remove(keyboardCommandBindingItem);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var modifiers = Keyboard.Modifiers;

            List<KeyboardCommandBindingItem> candidates;
            lock (_lock)
            {
                candidates = _bindings.Where(binding => binding.Key == key && binding.ModifierKeys == modifiers)
                    .Reverse()
                    .OrderBy(binding => binding.Priority)
                    .ToList();
            }

            var isInModalContext = ComponentDispatcher.IsThreadModal;
            var focused = Keyboard.FocusedElement;
            var isInputFieldFocussed = focused is TextBoxBase || focused is PasswordBox;

            foreach (var binding in candidates)
            {
                if (e.Handled)
                {
                    return;
                }

                if (binding.CanExecute == null || binding.CanExecute(isInModalContext, isInputFieldFocussed))
                {
                    binding.Execute?.Invoke(e);
                }
            }
        }
    }
}
