using System.Windows.Input;
using VelnoLin.Tools.Commands.Contracts;

namespace VelnoLin.Tools.Commands
{
    /// <inheritdoc />
    public class FenterixCommandShortcut : IFenterixCommandShortcut
    {
        private readonly ModifierKeys _modifierKeys;
        private readonly Key _key;

        /// <summary>
        /// Initializes an instance of <see cref="FenterixCommandShortcut"/>.
        /// </summary>
        public FenterixCommandShortcut(ModifierKeys modifier, Key key)
        {
            _modifierKeys = modifier;
            _key = key;
        }

        /// <summary>
        /// Initializes an instance of <see cref="FenterixCommandShortcut"/>.
        /// </summary>
        public FenterixCommandShortcut(Key key) 
            : this (ModifierKeys.None, key)
        { }

        /// <inheritdoc />
        public ModifierKeys ModifierKeys => _modifierKeys;

        /// <inheritdoc />
        public Key Key => _key;

        /// <inheritdoc />
        public bool Equals(IFenterixCommandShortcut other)
        {
            // Delegates to the object overload so both equality paths apply the same exact-type
            // and key/modifier test.
            return Equals((object)other);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a subclass instance or another
            // IFenterixCommandShortcut implementation with the same key and modifiers is not equal.
            if (obj is null || GetType() != obj.GetType())
                return false;

            var shortcutObj = (IFenterixCommandShortcut)obj;
            return Key == shortcutObj.Key && ModifierKeys == shortcutObj.ModifierKeys;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // XOR of key and modifiers keeps equal shortcuts hashing alike, which dictionary
            // lookup by shortcut depends on.
            return Key.GetHashCode() ^ ModifierKeys.GetHashCode();
        }
    }
}
