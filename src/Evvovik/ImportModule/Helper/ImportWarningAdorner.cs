using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evvovik.ImportModule.Helper
{
    /// <summary>
    /// Draws the import warning (header, message, footer) centred over the adorned element while the warning's message
    /// is not empty. It is redrawn by InvalidateVisual after the texts change.
    /// </summary>
    public class ImportWarningAdorner : Adorner
    {
        private readonly ImportWarningViewModel _viewModel;

        public ImportWarningAdorner(UIElement adornedElement, ImportWarningViewModel viewModel)
            : base(adornedElement)
        {
            _viewModel = viewModel;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (string.IsNullOrEmpty(_viewModel.Message))
            {
                return;
            }

            var text = string.Join("\n\n", _viewModel.Header, _viewModel.Message, _viewModel.Footer);
            var formattedText = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 16, Brushes.White)
            {
                MaxTextWidth = System.Math.Max(1, AdornedElement.RenderSize.Width / 2),
                TextAlignment = TextAlignment.Center
            };

            var size = AdornedElement.RenderSize;
            var box = new Rect((size.Width - formattedText.Width) / 2 - 20, (size.Height - formattedText.Height) / 2 - 20,
                formattedText.Width + 40, formattedText.Height + 40);
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0xCC, 0x40, 0x40, 0x40)), null, box);
            drawingContext.DrawText(formattedText, new Point(box.X + 20, box.Y + 20));
        }
    }
}
