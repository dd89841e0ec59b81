/*
 * A key binding whose gesture can be set either as an InputGesture (Shortcut) or as text
 * (ShortcutString). Change callbacks keep the two in step through one shared gesture converter.
 * Each change to Shortcut also becomes the InputBinding's Gesture, so setting the text takes
 * effect by converting it and writing Shortcut.
 */
using System.Windows;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Converters;

namespace VelnoLin.Presentation.Common.Commands
{
    public class FenterixKeyBinding : InputBinding
    {
        public static readonly DependencyProperty ShortcutProperty =
            DependencyProperty.Register("Shortcut", typeof(InputGesture), typeof(FenterixKeyBinding)
                , new UIPropertyMetadata(OnShortcutChanged));

        public static readonly DependencyProperty ShortcutStringProperty =
            DependencyProperty.Register("ShortcutString", typeof(string), typeof(FenterixKeyBinding),
                new UIPropertyMetadata(OnShortcutStringChanged));

        /// <summary>
        /// Created once in the static constructor and shared by all instances for both conversion
        /// directions.
        /// </summary>
        private static readonly FenterixKeyGestureConverter GestureConverter;

        static FenterixKeyBinding()
        {
            GestureConverter = new FenterixKeyGestureConverter();
        }

        /// <summary>
        /// Lets XAML turn attribute text into an InputGesture for Shortcut and write it back as
        /// text.
        /// </summary>
        [System.Windows.Markup.ValueSerializerAttribute(typeof(FenterixKeyGestureValueSerializer))]
        [System.ComponentModel.TypeConverterAttribute(typeof(FenterixKeyGestureConverter))]
        public InputGesture Shortcut
        {
            get => (InputGesture) GetValue(FenterixKeyBinding.ShortcutProperty);
            set => SetValue(FenterixKeyBinding.ShortcutProperty, value);
        }

        public string ShortcutString
        {
            get => (string)GetValue(FenterixKeyBinding.ShortcutStringProperty);
            set => SetValue(FenterixKeyBinding.ShortcutStringProperty, value);
        }

        private static void OnShortcutStringChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var binding = (FenterixKeyBinding)d;
            var value = (string)e.NewValue;
            // Writing Shortcut below fires OnShortcutChanged, which converts back and writes
            // ShortcutString only if that text differs. The comparisons on both sides are what end
            // the round trip.
            var gesture = (InputGesture)GestureConverter.ConvertFromString(value);

            // A null Shortcut is only replaced by a non-null gesture, so null text on an unset
            // binding writes nothing.
            if (binding.Shortcut == null)
            {
                if (gesture != null)
                    binding.Shortcut = gesture;
            }
            else if (!binding.Shortcut.Equals(gesture))
                binding.Shortcut = gesture;
        }

        /// <summary>
        /// Converts the new gesture to text for ShortcutString, then always assigns the gesture to
        /// InputBinding.Gesture, which is what makes the key binding respond.
        /// </summary>
        private static void OnShortcutChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var binding = (FenterixKeyBinding)d;
            var gesture = e.NewValue as InputGesture;
            var gestureString = GestureConverter.ConvertToString(gesture);

            // Mirrors the string callback: a null ShortcutString is only filled with non-null
            // text, and otherwise it is rewritten only when the text differs.
            if (binding.ShortcutString == null)
            {
                if (gestureString != null)
                    binding.ShortcutString = gestureString;
            }
            else if (!binding.ShortcutString.Equals(gestureString))
                binding.ShortcutString = gestureString;

            ((InputBinding)d).Gesture = gesture;
        }
    }
}
