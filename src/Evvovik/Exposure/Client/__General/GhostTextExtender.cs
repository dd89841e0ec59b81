/*
 * Attached property that puts placeholder content on a TextBox. Setting it hooks the box's load,
 * focus, visibility and text events. Each of these adds a GhostTextAdorner when the box is
 * unfocused and its text is empty or whitespace, and removes it otherwise. Showing first removes
 * any existing ghost adorners, so a show leaves exactly one.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Evvovik.Exposure.Client.__General
{
    public static class GhostTextExtender
    {
        private const string GHOST_TEXT = "GhostText";

        /// <summary>
        /// Typed as object, so the placeholder can be any content a ContentPresenter can display,
        /// not only a string.
        /// </summary>
        public static DependencyProperty GhostTextProperty { get; } = DependencyProperty.RegisterAttached(GHOST_TEXT, typeof(object), typeof(GhostTextExtender), new FrameworkPropertyMetadata(default(object), RaiseGhostTextChanged));

        public static object GetGhostText(TextBox textBox)=>textBox.GetValue(GhostTextProperty);

        public static void SetGhostText(TextBox textBox, object ghostText) => textBox.SetValue(GhostTextProperty, ghostText);

        private static void RaiseGhostTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Setting the property on anything other than a TextBox is ignored.
            if(!(dependencyObject is TextBox textBox))
                return;
            // Loaded and LostKeyboardFocus ask to show the placeholder and GotKeyboardFocus asks
            // to hide it. Whether it really shows depends on the text, checked in
            // PerformGhostTextHandling.
            textBox.Loaded += HandleShowing;
            textBox.LostKeyboardFocus += HandleShowing;
            textBox.GotKeyboardFocus += HandleHiding;
            textBox.IsVisibleChanged += HandleIsVisibleChanged;
            textBox.TextChanged += HandleTextChanged;
        }

        private static void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text changes while focus is inside the box are ignored. A change made while the box
            // is unfocused refreshes the placeholder; for example, clearing the text shows it
            // again.
            if (sender is TextBox textBox && !textBox.IsKeyboardFocusWithin)
                PerformGhostTextHandling(textBox, true);
        }

        private static void HideGhostText(UIElement textBox)
        {
            // GetAdornerLayer returns null when no adorner layer sits above the box, so both
            // lookups are null-checked.
            var layer = AdornerLayer.GetAdornerLayer(textBox);
            var adorners = layer?.GetAdorners(textBox);
            if(null==adorners)
                return;

            // OfType keeps only ghost adorners, so other adorners on the box stay in place.
            foreach (var ghostText in adorners.OfType<GhostTextAdorner>())
            {
                ghostText.Visibility=Visibility.Hidden;
                layer.Remove(ghostText);
            }
        }
        private static void ShowGhostText(TextBox textBox)
        {
            // Removing old adorners first keeps repeated show events from stacking placeholders.
            HideGhostText(textBox);
            var layer = AdornerLayer.GetAdornerLayer(textBox);
            layer?.Add(new GhostTextAdorner(textBox, GetGhostText(textBox)));
        }
        private static void HandleShowing(object sender, RoutedEventArgs e)=>PerformGhostTextHandling(sender as TextBox, true);

        private static void HandleHiding(object sender, RoutedEventArgs e) => PerformGhostTextHandling(sender as TextBox, false);

        private static void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is TextBox textBox))
                return;
            // Becoming invisible is not handled here, because the adorner's own Visibility binding
            // already hides it.
            if(textBox.IsVisible)
                // Just treat visibility as focus losing
                PerformGhostTextHandling(textBox,true);
        }

        private static void PerformGhostTextHandling(TextBox textBox, bool show)
        {
            if(null==textBox)
                return;

            // Whitespace-only text counts as empty, so "   " still shows the placeholder. Any hide
            // request, or text that is not blank, removes it.
            if (show && string.IsNullOrWhiteSpace(textBox.Text))
            {     
                ShowGhostText(textBox);
                return;
            }
            HideGhostText(textBox);
        }
    }
}
