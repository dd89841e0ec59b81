/*
 * Represents a keyboard gesture made of one or more key-and-modifier pairs, each with an optional
 * display string, and lets WPF test key events against it and turn it into text. Every constructor
 * funnels into the array constructor, which validates each pair and copies the arrays into
 * readonly fields. Equality and hashing use only keys and modifiers. The value serializer hands
 * string conversion to the type converter registered for the gesture type.
 */
namespace VelnoLin.Presentation.Common.Commands
{
    using VelnoLin.Presentation.Common.Converters;
    using VelnoLin.Tools.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Markup;
    public partial class FenterixKeyGesture : InputGesture
    {
        /// <summary>
        /// Shorthand for a single key pressed with no modifier keys.
        /// </summary>
        public FenterixKeyGesture(Key key) : this(key, ModifierKeys.None)
        { } 
        /// <summary>
        /// Binds a single key with its modifier keys.
        /// </summary>
        public FenterixKeyGesture(Key key, ModifierKeys modifiers) : this(new[] { key }, new[] { modifiers })
        {
        }

        /// <summary>
        /// Without display strings, each pair gets an empty display string.
        /// </summary>
        public FenterixKeyGesture(Key[] keys, ModifierKeys[] modifiers) : this(keys,  modifiers, null)
        {
        }

        public FenterixKeyGesture(Key[] keys, ModifierKeys[] modifiers, string[] displayStrings)
        {
            // Keys and modifiers pair up by index, so two keys with one modifier are rejected
            // before anything is stored.
            if (keys.Length != modifiers.Length)
                throw new FenterixInvalidArgumentException("Number of key values must agree with number of Modifier Keys");

            if (displayStrings != null && displayStrings.Length != keys.Length)
                throw new FenterixInvalidArgumentException("displayStrings must either be null or Number of displayString values must agree with number of Keys");

            // Checks every index, and the first undefined modifier or key throws
            // InvalidEnumArgumentException carrying its numeric value.
            for (Int32 i = 0; i < keys.Length; i++)
            {
                if (!ModifierKeysConverter.IsDefinedModifierKeys(modifiers[i]))
                    throw new InvalidEnumArgumentException("modifiers", (Int32)modifiers[i], typeof(ModifierKeys));
                if (!IsDefinedKey(keys[i]))
                    throw new InvalidEnumArgumentException("keys", (Int32)keys[i], typeof(Key));
            }

            // Copying means later changes to the caller's arrays do not alter this gesture.
            _modifiers = new ModifierKeys[modifiers.Length];
            Array.Copy(modifiers, 0, _modifiers, 0, _modifiers.Length);

            _keys = new Key[keys.Length];
            Array.Copy(keys, 0, _keys, 0, _keys.Length);

            _displayStrings = new string[keys.Length];
            if (displayStrings != null)
                Array.Copy(displayStrings, 0, _displayStrings, 0, _displayStrings.Length);
            else
                for (int i = 0; i < _displayStrings.Length; i++)
                    _displayStrings[i] = string.Empty;

            return;
        }

        /// <summary>
        /// The array of <see cref="ModifierKeys"/>.
        /// </summary>
        public ModifierKeys[] Modifiers => _modifiers;

        /// <summary>
        /// The array of <see cref="Key"/>.
        /// </summary>
        public Key[] Keys => _keys;

        /// <summary>
        /// The array of strings that represent the display name for each <see cref="Key"/>.
        /// </summary>
        public string[] DisplayStrings => _displayStrings;

        /// <summary>
        /// Two gestures are equal when their key and modifier arrays match element by element in
        /// order, so gestures that differ only in display strings compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj == null) return false;
            FenterixKeyGesture gesture = obj as FenterixKeyGesture;
            if (gesture == null) return false;

            if (!Keys.SequenceEqual(gesture.Keys)) return false;
            if (!Modifiers.SequenceEqual(gesture.Modifiers)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes only the arrays that Equals compares, so equal gestures get equal hashes.
            return 23 * GetArrayHash(Keys) + 17 * GetArrayHash(Modifiers);
        }

        /// <summary>
        /// Only keyboard events can match, and any other input event type returns false.
        /// </summary>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            KeyEventArgs keyEventArgs = inputEventArgs as KeyEventArgs;

            if (keyEventArgs == null) return false;

            // True if any index pairs the event's key with a modifier value equal to the global
            // Keyboard.Modifiers state read at this moment, rather than a modifier taken from the
            // event args.
            return _keys.Where((t, i) => IsDefinedKey(keyEventArgs.Key)
                                            && t == keyEventArgs.Key && _modifiers[i] == Keyboard.Modifiers).
                Any();
        }
        internal static bool IsDefinedKey(Key key)
        {
            // A key is accepted only if it lies between Key.None (0) and Key.OemClear (171) inclusive.
            if (key < Key.None || key > Key.OemClear)
                return false;
            return true;
        }


        /// <summary>
        /// Folds each element's hash into a running value that starts at 17, so one element with
        /// hash h gives 17 * 23 + h = 391 + h, and an empty sequence gives 17.
        /// </summary>
        int GetArrayHash<T>(IEnumerable<T> enumerable)
        {
            int hash = 17;
            foreach (T i in enumerable)
                hash = hash * 23 + i.GetHashCode();
            return hash;
        }

        private readonly ModifierKeys[] _modifiers;
        private readonly Key[] _keys;
        private readonly string[] _displayStrings;
    }

    public class FenterixKeyGestureValueSerializer : ValueSerializer
    {
        /// <summary>
        /// Reports every string as convertible, so any rejection of text is left to the conversion
        /// itself.
        /// </summary>
        public override bool CanConvertFromString(string value, IValueSerializerContext context)
        {
            return true;
        }

        /// <summary>
        /// Only a gesture whose every pair passes both checks can be written as text, while null or
        /// any other type returns false and a gesture with no keys returns true.
        /// </summary>
        public override bool CanConvertToString(object value, IValueSerializerContext context)
        {
            FenterixKeyGesture gesture = value as FenterixKeyGesture;

            if (gesture != null)
            {

                for (int i = 0; i < gesture.Keys.Length; i++)
                {
                    if (ModifierKeysConverter.IsDefinedModifierKeys(gesture.Modifiers[i]) == false)
                        return false;

                    if (FenterixKeyGestureConverter.IsDefinedKey(gesture.Keys[i]) == false)
                        return false;

                }
                return true;
            }
            return false;
        }

        public override object ConvertFromString(string value, IValueSerializerContext context)
        {
            // Parsing and formatting go through the type converter registered for
            // FenterixKeyGesture, and output uses invariant-culture text.
            return TypeDescriptor.GetConverter(typeof(FenterixKeyGesture)).ConvertFromString(value);
        }

        public override string ConvertToString(object value, IValueSerializerContext context)
        {
            return TypeDescriptor.GetConverter(typeof(FenterixKeyGesture)).ConvertToInvariantString(value);
        }
    }
}
