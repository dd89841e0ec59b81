using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.Rendering;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;

#pragma warning disable IDE0016,IDE0019

namespace VelnoLin.Business.MediaManagement.Rendering
{
	/// <summary>Used to render an image using software.</summary>
	public partial class FenterixRasterImageSoftwareRenderer
	{
		/// <summary>Attribute.FilterLocator.</summary>
		private readonly IFilterLocator _filterLocator;

		/// <summary>Creates a new instance of our <see cref="FenterixRasterImageSoftwareRenderer" />.</summary>
		/// <param name="filterLocator">Overall filter locator source.</param>
		public FenterixRasterImageSoftwareRenderer(IFilterLocator filterLocator)
		{
			_filterLocator = filterLocator;
		}

		/// <summary>Renders from given image model.</summary>
		/// <param name="rasterImageModel">Current raster image model.</param>
		/// <param name="renderLRMarkers">Should render L/R markers.</param>
		/// <param name="renderMirroringMarkers">Should render arrows showing vertical/horizontal mirroring.</param>
		/// <param name="brightness">Brightness to apply.</param>
		/// <param name="contrast">Contrast to apply.</param>
		/// <param name="gamma">Gamma to apply.</param>
		/// <param name="applyInversion">Invert.</param>
		/// <param name="applyPseudoColors">Create color image.</param>
		/// <param name="filterChain">A set of filters to apply in a given order.</param>
		/// <param name="frame">Optional frame.</param>
		/// <returns>New <see cref="IFenterixRasterImage" />.</returns>
		public IFenterixRasterImage Render(
			IRasterImageModel rasterImageModel,
			bool renderLRMarkers = true,
			bool renderMirroringMarkers = true,
			double brightness = 0.0,
			double contrast = 0.0,
			double gamma = 1.0,
			bool applyInversion = false,
			bool applyPseudoColors = false,
			IEnumerable<IFenterixViewFilter> filterChain = null,
			IMediaFrameRasterImageModel frame = null)
		{
			// Frames with a pending ASTRA data filter take their image from the frame; otherwise
			// the model is mirrored, rotated and filtered with the given chain.
			var processor = MustNoneAstraDataFilterBeApplied(frame) ? GetMirroredRotatedDataFilteredAndFilteredImage(frame) : GetMirroredRotatedAndFilteredImage(rasterImageModel, _filterLocator, filterChain);

			// BCGI runs before any marker is drawn, so markers are not affected by brightness,
			// contrast, gamma, inversion or pseudo colours.
			processor = new BCGIPProcessor(processor, brightness, contrast, gamma, applyInversion, applyPseudoColors).Process();

			if (renderLRMarkers)
			{
				var angle = rasterImageModel.Rotation;
				var rotate = Math.Abs(angle) > 0.0;
				IFenterixRasterImage image = processor;
				// The image is turned back by the model rotation so the L/R markers are placed on
				// the unrotated image, then rotated again to match the displayed orientation.
				if (rotate) image = image.Rotate(-angle);
				var lrMarkerProcessor = new LRMarkerProcessor(rasterImageModel, image);
				image = lrMarkerProcessor.RasterImage;
				if (rotate) image = image.Rotate(angle);
				processor = image;
			}

			if (renderMirroringMarkers)
			{
				// Mirroring markers are added last, after rotation has been restored.
				processor = new MirroringMarkerProcessor(rasterImageModel, processor).RasterImage;
			}

			return processor;
		}

		/// <summary>Checks whether or not an ASTRA data filter already has been applied.</summary>
		/// <param name="frame">Optional frame.</param>
		/// <returns><c>true</c> if maybe applicable; else <c>false</c>.</returns>
		private static bool MustNoneAstraDataFilterBeApplied(IMediaFrameRasterImageModel frame)
		{
			// A null frame yields no data filter, so the check below is false and the ordinary
			// render path is used.
			var dataFilter = frame == null ? null : frame.DataFilter;
			return
				dataFilter is IFilteredRasterImageSource filteredRasterImageSource &&
				!string.IsNullOrEmpty(filteredRasterImageSource.DataFilterParameters) &&
				filteredRasterImageSource.DataFilter.Name().Contains("ASTRA");
		}

		/// <summary>Gets a copy of the model's default source image, mirrored and rotated as the model says, with the view
		/// filters of the chain applied in their order.</summary>
		/// <param name="rasterImageModel">Current raster image model.</param>
		/// <param name="filterLocator">Overall filter locator source.</param>
		/// <param name="filterChain">A set of filters to apply in a given order, or <c>null</c>.</param>
		/// <returns>Mirrored/rotated and filtered image.</returns>
		private static IFenterixRasterImage GetMirroredRotatedAndFilteredImage(IRasterImageModel rasterImageModel, IFilterLocator filterLocator, IEnumerable<IFenterixViewFilter> filterChain)
		{
			IFenterixRasterImage image;
			using (var source = new RotatedRasterImageSource(rasterImageModel.GetDefaultSourceInstance()))
			{
				image = source.RasterImage.Copy();
			}

			var filters = filterChain == null ? new List<IFenterixViewFilter>() : filterChain.Where(filter => filter != null).ToList();
			if (filters.Count == 0) return image;

			// The filters work in place on the pinned pixels of the copy.
			var header = image.Header;
			var pixels = GCHandle.Alloc(image.PixelData, GCHandleType.Pinned);
			try
			{
				var filterData = new FilterData2D
				{
					Data = pixels.AddrOfPinnedObject(),
					Width = (uint) header.PixelWidth,
					Height = (uint) header.PixelHeight,
					Stride = (uint) header.Stride,
					Format = header.Format.ToPixelColorFormat(),
					MaxGrayValue = (uint) Math.Min(uint.MaxValue, (1L << header.Format.BitsPerPixel) - 1)
				};
				foreach (var filter in filters)
				{
					filter.SetInput(filterData);
					filter.SetOutput(filterData);
					filter.Apply();
				}
			}
			finally
			{
				pixels.Free();
			}

			return image;
		}

		/// <summary>Gets the mirrored/rotated image.</summary>
		/// <param name="frame">Current frame.</param>
		/// <returns>Mirrored/rotated image.</returns>
		private static IFenterixRasterImage GetMirroredRotatedDataFilteredAndFilteredImage(IMediaFrameRasterImageModel frame)
		{
			var media = frame.DataFilter;
			var dataFilter = (IFilteredRasterImageSource) media;
			// Parameters are pushed to the source only when they differ from the filter's current
			// ones, so an unchanged frame is not updated again.
			if (dataFilter.DataFilterParameters != dataFilter.DataFilter.FilterParameters) dataFilter.UpdateDataFilterParameters(dataFilter.DataFilter.FilterParameters);
			// A copy is returned so later processing does not alter the frame's own raster image.
			return frame.ImageSource.RasterImage.Copy();
		}
	}
}
