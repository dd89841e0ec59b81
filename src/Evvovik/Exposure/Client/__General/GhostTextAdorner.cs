/*
 * Draws a half-transparent placeholder over a TextBox as the adorner's single visual child. The
 * placeholder is offset by the box's margin and padding, ignores hit testing, and follows the
 * box's visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evvovik.Exposure.Client.__General
{
    public class GhostTextAdorner : Adorner
    {
        private readonly ContentPresenter _contentPresenter;

        /// <summary>
        /// Requires the adorned element to be a TextBox; the cast throws otherwise, already in the
        /// constructor.
        /// </summary>
        private TextBox TextBox => (TextBox) AdornedElement;

        protected override int VisualChildrenCount => 1;

        public GhostTextAdorner(UIElement adornedElement, object ghostText) : base(adornedElement)
        {
            // Clicks pass through the placeholder to the TextBox beneath it.
            IsHitTestVisible = false;
            // Example: a left margin of 2 and a left padding of 3 put the placeholder 5 pixels in
            // from the left edge.
            _contentPresenter = new ContentPresenter
            {
                Content = ghostText, Opacity = .5, Margin = new Thickness(TextBox.Margin.Left + TextBox.Padding.Left, TextBox.Margin.Top + TextBox.Padding.Top, 0, 0)
            };

            // Binding Visibility to the box's IsVisible hides the adorner whenever the TextBox
            // itself is not visible.
            var binding = new System.Windows.Data.Binding("IsVisible")
            {
                Source= adornedElement, 
                Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
            };
            SetBinding(VisibilityProperty, binding);
        }

        protected override Visual GetVisualChild(int index) => _contentPresenter;

        protected override Size MeasureOverride(Size constraint)
        {
            // Measuring against the TextBox's render size and returning it makes the adorner cover
            // the box exactly.
            _contentPresenter.Measure(TextBox.RenderSize);
            return TextBox.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
