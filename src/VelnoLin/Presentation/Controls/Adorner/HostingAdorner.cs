using System.Windows;
using System.Windows.Media;

namespace VelnoLin.Presentation.Controls.Adorner
{
    /// <summary>
    /// An adorner that shows one element, its <see cref="Child"/>, over the adorned element, at the
    /// adorned element's size.
    /// </summary>
    public class HostingAdorner : System.Windows.Documents.Adorner
    {
        private FrameworkElement _child;

        public HostingAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        public FrameworkElement Child
        {
            get { return _child; }
            set
            {
                if (_child != null)
                    RemoveVisualChild(_child);
                _child = value;
                if (_child != null)
                    AddVisualChild(_child);
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount => _child == null ? 0 : 1;

        protected override Visual GetVisualChild(int index) => _child;

        protected override Size MeasureOverride(Size constraint)
        {
            _child?.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child?.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
