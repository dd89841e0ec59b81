namespace VelnoLin.Fundamentals.UI.Controls
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// A line of text drawn over a dark copy of itself, moved right and down by ShadowOffset pixels,
    /// so it stays readable on any image below.
    /// </summary>
    public class DropShadowTextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(DropShadowTextBlock),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FontSizeProperty =
            TextElement.FontSizeProperty.AddOwner(typeof(DropShadowTextBlock),
                new FrameworkPropertyMetadata(SystemFonts.MessageFontSize, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ForegroundProperty =
            TextElement.ForegroundProperty.AddOwner(typeof(DropShadowTextBlock),
                new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ShadowOffsetProperty =
            DependencyProperty.Register(nameof(ShadowOffset), typeof(int), typeof(DropShadowTextBlock),
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public int ShadowOffset
        {
            get => (int)GetValue(ShadowOffsetProperty);
            set => SetValue(ShadowOffsetProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var text = CreateText(Foreground);
            return new Size(text.WidthIncludingTrailingWhitespace + ShadowOffset, text.Height + ShadowOffset);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawText(CreateText(Brushes.Black), new Point(ShadowOffset, ShadowOffset));
            drawingContext.DrawText(CreateText(Foreground), new Point(0, 0));
        }

        private FormattedText CreateText(Brush brush) =>
            new FormattedText(Text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                FontSize, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
    }
}
