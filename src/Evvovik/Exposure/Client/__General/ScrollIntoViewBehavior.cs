/*
 * Keeps a ListBox's selection in view. On attach, and whenever the list becomes visible, it
 * scrolls to the current selection. On each selection change it scrolls to the first newly added
 * item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Evvovik.Exposure.Client.__General
{
    public sealed class ScrollIntoViewBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.SelectionChanged += HandleSelectionChanged;
            AssociatedObject.IsVisibleChanged += HandleIsVisibleChanged;
            // Scrolling is skipped while the list is hidden, since the IsVisibleChanged handler
            // does it once the list appears.
            if (AssociatedObject.IsVisible)
            {
                AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem);
            }
        }

        /// <summary>
        /// Unsubscribing both handlers stops all scrolling by this behavior once it is detached.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.IsVisibleChanged -= HandleIsVisibleChanged;
            AssociatedObject.SelectionChanged -= HandleSelectionChanged;
        }

        /// <summary>
        /// Static handlers use sender rather than AssociatedObject, so they hold no reference to
        /// the behavior.
        /// </summary>
        private static void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With multiple selection only the first added item is scrolled to. A pure deselection
            // adds no items and does not scroll.
            if (0 < e.AddedItems.Count)
            {
                ((ListBox) sender).ScrollIntoView(e.AddedItems[0]);
            }
        }

        private static void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true scrolls, so hiding the list does nothing.
            if (ReferenceEquals(UIElement.IsVisibleProperty, e.Property) && (bool) e.NewValue)
            {
                ((ListBox) sender).ScrollIntoView(((ListBox) sender).SelectedItem);
            }
        }
    }
}
