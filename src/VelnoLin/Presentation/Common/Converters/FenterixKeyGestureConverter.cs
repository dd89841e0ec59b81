/*
 * Parses text such as "Ctrl+Shift+A;F5" into a FenterixKeyGesture holding parallel key and
 * modifier arrays, and writes such a gesture back as text. Parsing splits on ';' and hands each
 * piece's key and modifier text to the shared static WPF KeyConverter and ModifierKeysConverter,
 * which are created once by the static constructor. Formatting walks the same arrays by index and
 * joins the pieces again. GetFenterixCommandShortcutsFromString reuses the parser to turn the text
 * into one command shortcut per key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Presentation.Common.Converters
{
    public class FenterixKeyGestureConverter : TypeConverter
    {
        private static KeyConverter keyConverter;
        private static ModifierKeysConverter modifierKeysConverter;

        /// <summary>
        /// Created on the first read of Instance and returned on every later read.
        /// </summary>
        private static FenterixKeyGestureConverter _instance;

        static FenterixKeyGestureConverter()
        {
            keyConverter = new KeyConverter();
            modifierKeysConverter = new ModifierKeysConverter();
        }

        /// <inheritdoc cref="FenterixKeyGestureConverter" />
        public static FenterixKeyGestureConverter Instance => _instance ?? (_instance = new FenterixKeyGestureConverter());

        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <inheritdoc />
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Validation needs the actual gesture, so a call with no context or a non-gesture
                // instance returns false.
                var keyGestures = context?.Instance as FenterixKeyGesture;

                if (keyGestures != null)
                {
                    // Modifiers is read with the same index as Keys, so both arrays must be at
                    // least as long as Keys.
                    for (int i = 0; i < keyGestures.Keys.Length; i++)
                    {
                        if (!ModifierKeysConverter.IsDefinedModifierKeys(keyGestures.Modifiers[i]))
                        {
                            return false;
                        }

                        if (!IsDefinedKey(keyGestures.Keys[i]))
                        {
                            return false;
                        }
                    }
                    return true; 
                }
            }

            return false;
        }
        
        internal static bool IsDefinedKey(Key key)
        {
            // Both ends of the range are included, so Key.None counts as a defined key.
            return (key >= Key.None) && (key <= Key.OemClear);
        }

        /// <inheritdoc />
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object source)
        {
            var sourceString = source as string;

            if (sourceString != null)
            {
                // Trimming first means whitespace-only input reaches the parser as an exact empty
                // string and yields the no-key gesture.
                string keyGestures = sourceString.Trim();

                return GetKeyGestureFromString(keyGestures, context, culture);
            }

            throw GetConvertFromException(source);
        }

        public static IFenterixCommandShortcut[] GetFenterixCommandShortcutsFromString(string keyGestures)
        {
            var converted = GetKeyGestureFromString(keyGestures);
            var gestures = new IFenterixCommandShortcut[converted.Keys.Length];

            // The modifier and key at the same index form one shortcut. Parser output always keeps
            // the two arrays the same length, because both lists grow together.
            for (int i = 0; i < gestures.Length; i++)
            {
                gestures[i] = new FenterixCommandShortcut(converted.Modifiers[i], converted.Keys[i]);
            }

            return gestures;
        }

        public static FenterixKeyGesture GetKeyGestureFromString(string keyGestures, ITypeDescriptorContext context = null, CultureInfo culture = null)
        {
            // Only an exact empty string takes this path. A null argument skips the loop and
            // produces a gesture built from empty arrays.
            if (keyGestures == string.Empty)
            {
                return new FenterixKeyGesture(Key.None);
            }

            var keys = new List<Key>();
            var modifiers = new List<ModifierKeys>();

            while (!string.IsNullOrEmpty(keyGestures))
            {
                string gestureString;
                // Each pass takes the text before the next ';' and keeps the rest for later
                // passes, so "A;B" is handled as "A" and then "B".
                int indexOf = keyGestures.IndexOf(";", StringComparison.Ordinal);
                if (indexOf >= 0)
                {
                    gestureString = keyGestures.Substring(0, indexOf);
                    keyGestures = keyGestures.Substring(indexOf + 1);
                }
                else
                {
                    gestureString = keyGestures;
                    keyGestures = string.Empty;
                }

                int commaIndex = gestureString.IndexOf(',');
                // Anything after a comma is display text, and parsing drops it. For example,
                // "Ctrl+S,Save" is reduced to "Ctrl+S".
                if (commaIndex >= 0)
                {
                    gestureString = gestureString.Substring(0, commaIndex).Trim();
                }

                // The last '+' divides the text, so every earlier '+' stays in the modifier part.
                // For example, "Ctrl+Shift+A" gives modifiers "Ctrl+Shift" and key "A".
                int plusIndex = gestureString.LastIndexOf('+');
                string modifiersString = plusIndex < 0 ? string.Empty : gestureString.Substring(0, plusIndex);
                string keyString = plusIndex < 0 ? gestureString : gestureString.Substring(plusIndex + 1);

                Key key = (Key)keyConverter.ConvertFrom(context, culture, keyString);
                ModifierKeys keyModifiers = (ModifierKeys)modifierKeysConverter.ConvertFrom(context, culture, modifiersString);
                keys.Add(key);
                modifiers.Add(keyModifiers);
            }

            return new FenterixKeyGesture(keys.ToArray(), modifiers.ToArray());
        }

        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new FenterixInvalidArgumentException(nameof(destinationType));
            }

            if (destinationType != typeof(string))
            {
                throw GetConvertToException(value, destinationType);
            }

            if (value == null)
            {
                return string.Empty;
            }

            var keyGestures = value as FenterixKeyGesture; 

            if (keyGestures == null)
            {
                throw GetConvertToException(value, destinationType);
            }

            // A first key of Key.None marks the empty gesture, and it is written as "", the same
            // text that parses back to it.
            if (keyGestures.Keys[0] == Key.None)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();

            for (int i = 0; i < keyGestures.Keys.Length; i++)
            {
                // When a key's text comes back empty, that whole entry is skipped, including its
                // modifiers and display text.
                var keysString = (string)keyConverter.ConvertTo(context, culture, keyGestures.Keys[i], destinationType);

                if (keysString != string.Empty)
                {
                    // The ';' goes in only when something has already been written, so skipped
                    // entries leave no stray separators.
                    if (builder.Length > 0)
                    {
                        builder.Append(';');
                    }

                    string modifierKeysString = modifierKeysConverter.ConvertTo(context, culture, keyGestures.Modifiers[i], destinationType) as string;

                    if (modifierKeysString != string.Empty)
                    {
                        // For example, Keys [A, F5] with Modifiers [Control, None] and no display
                        // strings produce "Ctrl+A;F5".
                        builder.Append(modifierKeysString).Append('+');
                    }

                    builder.Append(keysString);

                    if (!string.IsNullOrEmpty(keyGestures.DisplayStrings[i]))
                    {
                        builder.Append(',').Append(keyGestures.DisplayStrings[i]);
                    }
                }
            }

            return builder.ToString();
        }
    }
}
