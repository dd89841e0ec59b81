/*
 * Converts a rotation angle in degrees to and from the SensorOrientation enum, and converts
 * rectangles and sizes between the viewset DTO types and the WPF types. The conversions back to
 * DTOs replace the infinities that WPF uses for empty values with finite numbers.
 */
using System;
using System.Windows;

using VelnoLin.Data.Dto.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Common.Viewsets
{
	public static class CommonViewsetExtensions
	{
		/// <summary>
		/// A null angle gives Undefined, and only exactly 0, 90, 180 and 270 are accepted. The
		/// angle is not normalized, so -90 or 360 throws ArgumentOutOfRangeException.
		/// </summary>
		public static SensorOrientation TransformSensorOrientation(this int? sensorOrientation)
		{
			switch ( sensorOrientation )
			{
				case null:
					return SensorOrientation.Undefined;

				case 0:
					return SensorOrientation.VerticalBottom;

				case 90:
					return SensorOrientation.HorizontalLeft;

				case 180:
					return SensorOrientation.VerticalTop;

				case 270:
					return SensorOrientation.HorizontalRight;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// This is the inverse of TransformSensorOrientation, so the five values make a lossless
		/// round trip, with Undefined mapping back to null.
		/// </summary>
		public static int? TransformSensorOrientationBack(this SensorOrientation sensorOrientation)
		{
			switch ( sensorOrientation )
			{
				case SensorOrientation.Undefined:
					return null;

				case SensorOrientation.VerticalBottom:
					return 0;

				case SensorOrientation.HorizontalLeft:
					return 90;

				case SensorOrientation.VerticalTop:
					return 180;

				case SensorOrientation.HorizontalRight:
					return 270;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public static System.Windows.Rect TransformRectangle(this VelnoLin.Data.Dto.Viewsets.Rect rectangle)
		{
			return new System.Windows.Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		/// <summary>
		/// WPF's Rect.Empty has +Infinity for X and Y and -Infinity for Width and Height. This
		/// method turns it into X = Y = double.MaxValue and Width = Height = 0. Finite rectangles
		/// pass through unchanged.
		/// </summary>
		public static VelnoLin.Data.Dto.Viewsets.Rect TransformRectangleBack(this System.Windows.Rect rectangle)
		{
			return new VelnoLin.Data.Dto.Viewsets.Rect
			{
				X = double.IsPositiveInfinity(rectangle.X) ? double.MaxValue : rectangle.X,
				Y = double.IsPositiveInfinity(rectangle.Y) ? double.MaxValue : rectangle.Y,
				Width = double.IsNegativeInfinity(rectangle.Width) ? 0 : rectangle.Width,
				Height = double.IsNegativeInfinity(rectangle.Height) ? 0 : rectangle.Height
			};
		}

		public static System.Windows.Size TransformSize(this VelnoLin.Data.Dto.Viewsets.Size size)
		{
			return new System.Windows.Size(size.Width, size.Height);
		}

		/// <summary>
		/// Size.Empty has -Infinity for both dimensions and becomes 0 x 0 here. Other sizes are
		/// copied as they are.
		/// </summary>
		public static VelnoLin.Data.Dto.Viewsets.Size TransformSizeBack(this System.Windows.Size size)
		{
			return new VelnoLin.Data.Dto.Viewsets.Size
			{
				Width = double.IsNegativeInfinity(size.Width) ? 0 : size.Width,
				Height = double.IsNegativeInfinity(size.Height) ? 0 : size.Height
			};
		}
	}
}
