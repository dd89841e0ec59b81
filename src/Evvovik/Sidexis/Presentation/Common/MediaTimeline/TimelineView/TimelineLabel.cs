/*
 * Base for 3D timeline labels whose colour and alpha come from two separate dependency properties.
 * A change to either property is merged into one ARGB colour and handed to SetBrushColor, which
 * derived classes implement. MeasureText turns a string into a quad size in scene units with a
 * fixed height and a capped width.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView
{
    /// <summary>
    /// Represents the base definition for timeline labels
    /// </summary>
    public abstract class TimelineLabel : ImagePresenterControlBase
    {
        #region Fields

        /// <summary>
        /// Defaults to white; AffectsRender makes a change trigger a re-render.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(TimelineLabel), new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to 255, fully opaque; it supplies the alpha for Color.
        /// </summary>
        public static readonly DependencyProperty TransparencyProperty = DependencyProperty.Register(
            "Transparency", typeof(byte), typeof(TimelineLabel), new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.AffectsRender));

        protected const double MaxTextWidth = 3.0;
        protected const double MaxTextHeight = 0.6;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text to display
        /// </summary>
        public virtual string Text { get; set; }

        /// <summary>
        /// Gets or sets the position at the Z-Axis
        /// </summary>
        public virtual double PositionZ { get; set; }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public byte Transparency
        {
            get { return (byte)GetValue(TransparencyProperty); }
            set { SetValue(TransparencyProperty, value); }
        }

        #endregion

        #region Methods

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A Color change keeps the current Transparency as alpha, and a Transparency change
            // keeps the RGB of Color. For example, Color (A255, R10, G20, B30) with Transparency
            // 128 becomes (128, 10, 20, 30).
            if (e.Property == ColorProperty || e.Property == TransparencyProperty)
            {
                Color newColor;
                if (e.Property == ColorProperty)
                {
                    var newValue = (Color)e.NewValue;
                    // The alpha of the incoming Color is ignored and replaced by Transparency.
                    newColor = new Color() { A = Transparency, R = newValue.R, G = newValue.G, B = newValue.B };
                }
                else
                {
                    var transparency = (byte)e.NewValue;
                    newColor = new Color() { A = transparency, R = Color.R, G = Color.G, B = Color.B };
                }

                SetBrushColor(newColor);

            }
        }

        /// <summary>
        /// Size of the text quad in scene units: one line is MaxTextHeight high and as wide as the
        /// text's own proportions make it, at most MaxTextWidth.
        /// </summary>
        protected static Size MeasureText(string text)
        {
            var formattedText = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, Brushes.White);
            // Only the ratio of width to height matters, so the 12-point size cancels out. For a
            // string 60 wide and 16 high: 60/16*0.6 = 2.25. A string 100 wide gives 3.75, which is
            // capped at 3.0.
            var width = formattedText.WidthIncludingTrailingWhitespace / formattedText.Height * MaxTextHeight;
            return new Size(Math.Min(width, MaxTextWidth), MaxTextHeight);
        }

        /// <summary>
        /// Receives the merged ARGB colour each time Color or Transparency changes.
        /// </summary>
        protected abstract void SetBrushColor(Color color);

        #endregion
    }
}
