/*
 * Draws mirroring markers onto a raster image. The constructor converts the model's mirroring and
 * rotation into the mirroring to mark, and the first read of RasterImage renders and caches the
 * marked image. Rendering blends a horizontal-flip icon, a vertical-flip icon or both near the
 * bottom-left corner. Each blend yields a snapshot that the next blend starts from. Icons are
 * rendered for the image header's format and size, and each icon is placed from its alignment, its
 * offset and the icon and image sizes.
 */
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.IconRendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Rendering
{
	public class MirroringMarkerProcessor
	{
		private const bool DEFAULT_USE_HIGH_CONTRAST_ICON = true;
		private const bool DEFAULT_APPLY_TRANSPARENCY = true;
		/// <summary>
		/// The high-contrast flag and this gray value go unchanged to both the icon renderer and
		/// the compositor, keeping both steps on the same settings.
		/// </summary>
		private const byte DEFAULT_TRANSPARENT_GRAY = 128;

		private readonly AxisAligned2DMirroring _rotationAwareMirroring;
		private readonly IFenterixRasterImage _originalImage;

		/// <summary>
		/// Null until RasterImage is first read; after that it holds the rendered image and nothing
		/// resets it.
		/// </summary>
		private IFenterixRasterImage? _finalImage;

		public MirroringMarkerProcessor(IRasterImageModel rasterImageModel, IFenterixRasterImage fenterixRasterImage)
		{
			// At 90 or 270 degrees of rotation a single-axis mirroring is complemented here, so
			// the markers follow the rotated mirroring rather than the stored one.
			_rotationAwareMirroring = MirroringAndRotationDefinitions.CalculateVisibleMirroringIcons(rasterImageModel.Mirroring, rasterImageModel.Rotation);
			_originalImage = fenterixRasterImage;
		}

		public IFenterixRasterImage RasterImage => _finalImage ??= RenderFinalImage(_originalImage, _rotationAwareMirroring);

		/// <summary>
		/// Depends only on the mirroring computed in the constructor, so reading it does not
		/// trigger rendering.
		/// </summary>
		public bool HasMirroringMarkers => _rotationAwareMirroring != AxisAligned2DMirroring.None;
		
		private static IFenterixRasterImage RenderFinalImage(IFenterixRasterImage rasterImage, AxisAligned2DMirroring rotationAwareMirroring)
		{
			IconAnnotationItem? horizontalAnnotation = null;
			IconRendererResult? horizontalIcon = null;
			// Flags are tested bitwise, so a value with both bits set draws both markers, the
			// horizontal one first.
			if ((rotationAwareMirroring & AxisAligned2DMirroring.Horizontal) == AxisAligned2DMirroring.Horizontal)
			{
				horizontalAnnotation = GetHorizontalAnnotation();
				horizontalIcon = GetIcon(rasterImage.Header, horizontalAnnotation);
				rasterImage = ApplyMarker(rasterImage, horizontalAnnotation, horizontalIcon);
			}
			if ((rotationAwareMirroring & AxisAligned2DMirroring.Vertical) == AxisAligned2DMirroring.Vertical)
			{
				// With only the vertical bit set, the horizontal icon is still rendered, but only
				// for its width. It is not blended, so the vertical marker keeps that gap from the
				// left edge.
				horizontalAnnotation = horizontalAnnotation ?? GetHorizontalAnnotation();
				horizontalIcon = horizontalIcon ?? GetIcon(rasterImage.Header, horizontalAnnotation);
				var verticalAnnotation = GetVerticalAnnotation(horizontalIcon);
				var verticalIcon = GetIcon(rasterImage.Header, verticalAnnotation);
				rasterImage = ApplyMarker(rasterImage, verticalAnnotation, verticalIcon);
			}

			return rasterImage;
		}

		private static IconAnnotationItem GetHorizontalAnnotation() =>
			new IconAnnotationItem(
				MirroringAndRotationDefinitions.HorizontalMirroringIcon,
				MirroringAndRotationDefinitions.HorizontalMonochromeMirroringIcon, Alignment2D.BottomLeft);
		
		/// <summary>
		/// Bottom-left alignment shifted right by the horizontal icon's width; a 40-pixel-wide
		/// horizontal icon puts this icon at x = 40.
		/// </summary>
		private static IconAnnotationItem GetVerticalAnnotation(IconRendererResult horizontalIcon)=>
			new IconAnnotationItem(
				MirroringAndRotationDefinitions.VerticalMirroringIcon,
				MirroringAndRotationDefinitions.VerticalMonochromeMirroringIcon, Alignment2D.BottomLeft, new(horizontalIcon.Width, 0));
		
		/// <summary>
		/// Passes the target image's pixel format, width and height to the renderer, so each icon
		/// is produced for the image it will be blended into.
		/// </summary>
		private static IconRendererResult GetIcon(RasterImageHeader header, IconAnnotationItem annotation) =>
			IconRenderer.Render(new IconRendererData(annotation, header.Format, header.PixelWidth, header.PixelHeight,
				DEFAULT_USE_HIGH_CONTRAST_ICON, DEFAULT_TRANSPARENT_GRAY));

		private static IFenterixRasterImage ApplyMarker(IFenterixRasterImage rasterImage, IconAnnotationItem annotation, IconRendererResult icon)
		{
			var compositor = new RasterImageCompositor(rasterImage);
			var offset = CalculateOffset(rasterImage, annotation, icon);
			// The int casts truncate toward zero, so an offset of 480.5 becomes 480.
			compositor.Blend(new RasterImageCompositorData(icon.Data, (int) offset.X, (int) offset.Y, icon.Width, icon.Height,
				DEFAULT_USE_HIGH_CONTRAST_ICON, DEFAULT_TRANSPARENT_GRAY));

			// Callers continue from this returned snapshot, which is how the second marker lands
			// on an image already carrying the first.
			return compositor.CreateSnapshot();
		}

		/// <summary>
		/// Example for a 1000×800 image, a 40×30 icon and an offset of (0,0): BottomLeft gives (0,
		/// 770), TopCenter gives (480, 0) and CenterCenter gives (480, 385). Any unlisted alignment
		/// falls back to bottom-left.
		/// </summary>
		private static Vector CalculateOffset(IFenterixRasterImage rasterImage, IconAnnotationItem iconInfo, IconRendererResult iconResult)
		{
			switch (iconInfo.Alignment)
			{
				case Alignment2D.TopLeft:
					return iconInfo.Offset;
				case Alignment2D.TopCenter:
					return new Vector((rasterImage.Header.PixelWidth - iconResult.Width) / 2.0d + iconInfo.Offset.X, iconInfo.Offset.Y);
				case Alignment2D.TopRight:
					return new Vector(rasterImage.Header.PixelWidth - iconResult.Width + iconInfo.Offset.X,  iconInfo.Offset.Y);
				case Alignment2D.CenterLeft:
					return new Vector(iconInfo.Offset.X, (rasterImage.Header.PixelHeight - iconResult.Height) / 2.0d + iconInfo.Offset.Y);
				case Alignment2D.CenterCenter:
					return new Vector((rasterImage.Header.PixelWidth - iconResult.Width) / 2.0d + iconInfo.Offset.X, (rasterImage.Header.PixelHeight - iconResult.Height) / 2.0d + iconInfo.Offset.Y);
				case Alignment2D.CenterRight:
					return new Vector(rasterImage.Header.PixelWidth - iconResult.Width + iconInfo.Offset.X, (rasterImage.Header.PixelHeight - iconResult.Height) / 2.0d + iconInfo.Offset.Y);
				case Alignment2D.BottomCenter:
					return new Vector((rasterImage.Header.PixelWidth - iconResult.Width) / 2.0d + iconInfo.Offset.X, (rasterImage.Header.PixelHeight - iconResult.Height) + iconInfo.Offset.Y);
				case Alignment2D.BottomRight:
					return new Vector(rasterImage.Header.PixelWidth - iconResult.Width + iconInfo.Offset.X, (rasterImage.Header.PixelHeight - iconResult.Height) + iconInfo.Offset.Y);
				case Alignment2D.BottomLeft:
				default:
					return new Vector(iconInfo.Offset.X, (rasterImage.Header.PixelHeight - iconResult.Height) + iconInfo.Offset.Y);
			}
		}
	}
}
