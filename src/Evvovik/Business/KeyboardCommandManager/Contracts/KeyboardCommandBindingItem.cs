using System;
using System.Windows.Input;

namespace Evvovik.Business.KeyboardCommandManager.Contracts
{
    /// <summary>
    /// Binds a key with its modifiers to a handler, for the type that registers it. The handler runs only while
    /// <see cref="CanExecute"/> allows it for the current state: a modal context open, an input field focused.
    /// </summary>
    public class KeyboardCommandBindingItem
    {
        public KeyboardCommandBindingItem(Type ownerType, Key key, ModifierKeys modifierKeys, Action<KeyEventArgs> execute, Func<bool, bool, bool> canExecute, KeyboardEventPriority priority)
        {
            OwnerType = ownerType;
            Key = key;
            ModifierKeys = modifierKeys;
            Execute = execute;
            CanExecute = canExecute;
            Priority = priority;
        }

        public Type OwnerType { get; }

        public Key Key { get; }

        public ModifierKeys ModifierKeys { get; }

        public Action<KeyEventArgs> Execute { get; }

        /// <summary>
        /// Asked with (isInModalContext, isInputFieldFocussed).
        /// </summary>
        public Func<bool, bool, bool> CanExecute { get; }

        public KeyboardEventPriority Priority { get; }
    }
}
