using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls.Odontogram
{
	/// <summary>
	/// Border that sizes itself to a RatioX:RatioY aspect ratio, 25:72 by default. Changing either
	/// ratio invalidates measure.
	/// </summary>
	public class RatioBorder : Border
	{
		public double RatioX
		{
			get { return (double)GetValue(RatioXProperty); }
			set { SetValue(RatioXProperty, value); }
		}

		public double RatioY
		{
			get { return (double)GetValue(RatioYProperty); }
			set { SetValue(RatioYProperty, value); }
		}

		public static readonly DependencyProperty RatioYProperty = DependencyProperty.Register("RatioY", typeof(double), typeof(RatioBorder), new PropertyMetadata(72.0, HandleRatioChanged));

		public static readonly DependencyProperty RatioXProperty = DependencyProperty.Register("RatioX", typeof(double), typeof(RatioBorder), new PropertyMetadata(25.0, HandleRatioChanged));

		protected override Size MeasureOverride(Size constraint)
		{
			// A zero or NaN ratio would give a division by zero or a NaN size, so an empty size is
			// returned instead.
			if (RatioX == 0 || RatioY == 0 || double.IsNaN(RatioX) || double.IsNaN(RatioY))
			{
				return new Size();
			}

			double width = constraint.Width;
			double height = constraint.Height;
			if (double.IsInfinity(width) && double.IsInfinity(height))
			{
				return base.MeasureOverride(constraint);
			}
			// Computes the height that fits the given width and the width that fits the given
			// height, then shrinks whichever side overflows. For 100×100 at 25:72: height 288 >
			// 100 and width 34.7 < 100, so the result is 34.7×100. With only the width infinite,
			// width takes the computed value.
			var calculatedHeight = ((width * RatioY) / RatioX);
			var calculatedWidth = ((height * RatioX) / RatioY);
			if ((calculatedHeight > constraint.Height) && (calculatedWidth < width))
			{
				width = calculatedWidth;
			}
			if ((calculatedWidth > constraint.Width) && (calculatedHeight < height))
			{
				height = calculatedHeight;
			}
			return new Size(width, height);
		}

		private static void HandleRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var border = d as RatioBorder;
			if (border == null)
			{
				return;
			}
			border.InvalidateMeasure();
		}
	}
}
