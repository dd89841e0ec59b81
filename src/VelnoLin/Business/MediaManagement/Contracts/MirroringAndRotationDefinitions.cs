/*
 * Holds rotation degree constants and four frozen flip icons loaded from application resources. It
 * also provides helpers that normalize an angle to 0–359 and pick the mirroring markers shown for
 * a rotated image.
 */
using System;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts
{
	public static class MirroringAndRotationDefinitions
	{
		public const int FULL_CIRCLE_DEGREES = 360;
		public const int NO_ROTATION = 0;
		public const int QUARTER_ROTATION = 90;
		public const int HALF_ROTATION = 180;
		public const int THREE_QUARTER_ROTATION = 270;

		/// <summary>
		/// Static initializers load each icon once, on first use of the class, through
		/// Application.GetResourceStream with a relative URI.
		/// </summary>
		public static BitmapSource HorizontalMirroringIcon { get; } = GetIcon("Fenterix;component/VelnoLin.Resources/Icons/IconFlipHorizontal.png");
		public static BitmapSource VerticalMirroringIcon { get; } = GetIcon("Fenterix;component/VelnoLin.Resources/Icons/IconFlipVertical.png");
		/// <summary>
		/// Monochrome variants only applicable to the overlay of mirroring markers.
		/// </summary>
		public static BitmapSource HorizontalMonochromeMirroringIcon { get; } = GetIcon("Fenterix;component/VelnoLin.Resources/Icons/IconFlipHorizontalMonochrome.png");
		public static BitmapSource VerticalMonochromeMirroringIcon { get; } = GetIcon("Fenterix;component/VelnoLin.Resources/Icons/IconFlipVerticalMonochrome.png");

		private static BitmapSource GetIcon(string iconResourceKey)
		{
			var icon = new BitmapImage();
			icon.BeginInit();
			icon.StreamSource = System.Windows.Application.GetResourceStream(new Uri(iconResourceKey, UriKind.Relative))?.Stream;
			icon.EndInit();
			// Freeze makes the bitmap read-only, which WPF requires before the bitmap can be used
			// from threads other than the creating one.
			icon.Freeze();
			return icon;
		}

		public static int FitDegrees(double degrees)
		{
			// Convert.ToInt32 rounds to the nearest integer, with ties going to even, before the
			// remainder is taken: 89.5 → 90, 450.4 → 450 → 90, and -90 → -90 → +360 → 270.
			int n = Convert.ToInt32(degrees) % FULL_CIRCLE_DEGREES;
			if (n < 0) n += FULL_CIRCLE_DEGREES;
			return n; 
		}

		public static AxisAligned2DMirroring CalculateVisibleMirroringIcons(AxisAligned2DMirroring mirroring, double rotation)
		{
			// A single-axis mirroring at 90 or 270 degrees becomes its bitwise complement; None,
			// combined values and other angles pass through unchanged. For example, Horizontal at
			// -90 is complemented, while Horizontal at 180 is not.
			var fittedDegrees = FitDegrees(rotation);

			if ((mirroring == AxisAligned2DMirroring.Horizontal
				|| mirroring == AxisAligned2DMirroring.Vertical)
				&&
				(fittedDegrees == QUARTER_ROTATION || fittedDegrees == THREE_QUARTER_ROTATION))
			{
				return ~mirroring;
			}
			
			return mirroring;
		}
	}
}
