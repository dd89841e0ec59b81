/*
 * Shows one raster image in a 2D scene as a textured bitmap model and keeps its display settings
 * in step. SetBitmap replaces any existing bitmap model with a new one whose texture callback
 * copies pixels from the source image through FillImage, in the pixel format FindSuitableFormat
 * chose. Brightness, contrast, gamma and inversion pass through BCGIExecutor both when the model
 * is built and on later changes. LUT and filter changes reach the current model, force the
 * projection image to regenerate and re-render.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Color;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using RasterImageHeader = VelnoLin.Tools.Extensions.Media.Contracts.RasterImageHeader;


namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
	internal sealed class VisuManagerRasterImage : VelnoLin.Presentation.Scenes3D.VisuManager.VisuManager
	{
		public ushort[] LUT
		{
			get
			{
				return _lut;
			}
			set
			{
				// This is a reference check, so changing entries inside the current array does not
				// trigger a refresh; a changed table must be assigned as a new array.
				if (_lut == value)
				{
					return;
				}
				_lut = value;
				OnLUTChanged();
			}
		}

		static VisuManagerRasterImage()
		{
			StaticLogger = LoggerService.GetInstance().GetLogger(typeof(VisuManagerRasterImage));
		}

		/// <summary>
		/// Like the other visu managers, the scene starts in the select context with pan active; the filter progress
		/// manager hears of each filter applied to the bitmap.
		/// </summary>
		public VisuManagerRasterImage(Scene2D scene, IFilterProgressManager filterProgressManager)
		{
			_scene = scene;
			_filterProgressManager = filterProgressManager;
			_scene.Interaction.Context = new SharedInteractionContext(InteractionContexts.SelectContext);
			_sceneModelPanInteractor = new SceneModelPanInteractor(new SceneModelConfig<Scene2D>(scene));
			_sceneModelPanInteractor.Activate();
		}

		public void SetBitmap(IFenterixRasterImage image)
		{
			var	 scene = _scene;
			// SingleOrDefault throws if the scene holds more than one bitmap model; this method
			// keeps it at one by removing the old model before adding a new one.
			var	 model = scene.SceneModels.SingleOrDefault((SceneModelBase sm) => sm is SceneModelBmp);
			if (model != null)
			{
				model.Deactivate();
				scene.SceneModels.Remove(model);
			}
			// A null image only clears the current bitmap and re-renders the scene.
			if (image != null)
			{
				// If this throws for an unsupported format, the old model has already been removed
				// and the scene is not re-rendered.
				var internalFormat = FindSuitableFormat(image.Header.Format);
				var bitmapModel = new SceneModelBmp(new SceneModelConfig<Scene2D>(_scene),
					new Evvovik.Quatato.Utilities.RasterImageHeader(image.Header.PixelWidth, image.Header.PixelHeight, internalFormat,
						image.Header.PhysicalPixelSizeX, image.Header.PhysicalPixelSizeY),
					delegate(TextureHandle texHandle)
					{
						// Called per texture region, with the source rectangle to read and the
						// destination buffer and stride to write into.
						FillImage(image, texHandle.SourceBufferRect, internalFormat, texHandle.DestBuffer, texHandle.DestBufferStride);
					},
					null);
				var exec = new BCGIExecutor(Brightness, Contrast, Gamma, ApplyInversion);
				bitmapModel.BrightnessShift = exec.VisOffset;
					bitmapModel.ContrastFactor = exec.VisGradient;
					bitmapModel.Gamma = exec.VisGammaExponent;
					bitmapModel.ApplyInversion = exec.ApplyInversion;
				bitmapModel.ApplyPseudoColors = ApplyPseudoColors;
				bitmapModel.LUT = LUT;
				bitmapModel.FilterFunction = FilterFunction;
				// Point magnification keeps pixels as sharp blocks when zoomed in, while linear
				// minification smooths when zoomed out.
				bitmapModel.MagFilter = TextureFilterType.Point;
				bitmapModel.MinFilter = TextureFilterType.Linear;
				bitmapModel.MipFilter = TextureFilterType.None;
				bitmapModel.Activate();
			}
			_scene.RenderScene();
		}

		protected override void OnFiltersUpdated()
		{
			base.OnFiltersUpdated();
			_scene.ForceProjectionImageGeneration();
			_scene.RenderScene();
		}

		protected override void OnBCGIPChanged()
		{
			var scene = _scene;
			// Unlike OnLUTChanged, this neither regenerates the projection image nor requests a
			// render.
			var scenemodelbmp = scene.SceneModels.OfType<SceneModelBmp>().SingleOrDefault();
			var exec = new BCGIExecutor(Brightness, Contrast, Gamma, ApplyInversion);

			if (scenemodelbmp != null)
			{
				scenemodelbmp.ContrastFactor = exec.VisGradient;
				scenemodelbmp.BrightnessShift = exec.VisOffset;
				scenemodelbmp.Gamma = exec.VisGammaExponent;
				scenemodelbmp.ApplyInversion = exec.ApplyInversion;
				scenemodelbmp.ApplyPseudoColors = ApplyPseudoColors;
			}
		}

		private static PixelFormat FindSuitableFormat(PixelFormat format)
		{
			if (format == PixelFormats.Gray8)
			{
				return PixelFormats.Gray8;
			}
			if (format == PixelFormats.Gray16)
			{
				return PixelFormats.Gray16;
			}
			// Bgr24 is widened to Bgr32, so FillImage has to convert pixel by pixel.
			if (format == PixelFormats.Bgr24 || format == PixelFormats.Bgr32)
			{
				return PixelFormats.Bgr32;
			}
			if (format == PixelFormats.Bgra32)
			{
				return PixelFormats.Bgra32;
			}

			throw new FenterixInvalidArgumentException("unsupported image format");
		}

		private static void FillImage(object srcImage, Int32Rect srcRect, PixelFormat dstFormat, IntPtr dstBuffer,
			int dstBufferStride)
		{
			// Given FindSuitableFormat, the formats differ only for Bgr24 to Bgr32; any other
			// mismatch copies nothing.
			int srcBufferStride = ((IFenterixRasterImage) srcImage).Header.Stride;
			if (((IFenterixRasterImage) srcImage).Header.Format == dstFormat)
			{
				// Fast path: a full-image request with equal strides copies PixelHeight times
				// stride bytes in one block.
				if (srcRect.X == 0 && srcRect.Y == 0 &&
				    srcRect.Width == ((IFenterixRasterImage) srcImage).Header.PixelWidth &&
				    srcRect.Height == ((IFenterixRasterImage) srcImage).Header.PixelHeight &&
				    dstBufferStride == srcBufferStride)
				{
					Marshal.Copy(((IFenterixRasterImage) srcImage).PixelData, 0, dstBuffer, ((IFenterixRasterImage) srcImage).Header.PixelHeight*dstBufferStride);
				}
				else
				{
					PixelFormat pixelFormat = ((IFenterixRasterImage) srcImage).Header.Format;
					// Example: Gray16 gives 2 bytes per pixel, so a 100-pixel-wide rectangle at X
					// = 10 copies 200 bytes per row, starting at byte 20 of each source row.
					int bytesPerPixel = (pixelFormat.BitsPerPixel + 7) / 8;
					int rowByteCount = srcRect.Width * bytesPerPixel;
					int rowStartOffset = srcRect.X * bytesPerPixel;
					for (int i = 0; i < srcRect.Height; i++)
					{
						Marshal.Copy(((IFenterixRasterImage) srcImage).PixelData,
							rowStartOffset + (srcRect.Y + i) * srcBufferStride,
							IntPtr.Add(dstBuffer, i * dstBufferStride), rowByteCount);
					}
				}
			}
			else if (((IFenterixRasterImage) srcImage).Header.Format == PixelFormats.Bgr24 &&
			         dstFormat == PixelFormats.Bgr32)
			{
				// Each 3-byte pixel goes into a 4-byte destination slot, and the fourth byte is
				// not written. For example, k = 2 at X = 0 reads source offset 6 and writes
				// destination offset 8 in that row.
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				for (int j = 0; j < srcRect.Height; j++)
				{
					for (int k = 0; k < srcRect.Width; k++)
					{
						Marshal.Copy(((IFenterixRasterImage) srcImage).PixelData,
							3*(k + srcRect.X) + (srcRect.Y + j)*srcBufferStride,
							IntPtr.Add(dstBuffer, j*dstBufferStride + 4*k), 3);
					}
				}
				StaticLogger.Debug("Conversion from 24 bit to 32 bit took :" + stopwatch.ElapsedMilliseconds.ToString());
			}
		}

		private void OnLUTChanged()
		{
			// A null LUT is passed on as it is.
			var scenemodelbmp = _scene.SceneModels.OfType<SceneModelBmp>().SingleOrDefault();
			if (scenemodelbmp != null)
			{
				scenemodelbmp.LUT = LUT;
			}
			_scene.ForceProjectionImageGeneration();
			_scene.RenderScene();
		}

		private ushort[] _lut = null;
		private static readonly ILogger StaticLogger;
		private readonly Scene2D _scene;
		private readonly SceneModelPanInteractor _sceneModelPanInteractor;
		private readonly IFilterProgressManager _filterProgressManager;

		/// <summary>
		/// Set as the bitmap model's filter hook, so every filter run goes through the inherited
		/// ApplyFilter and is then reported to the progress manager.
		/// </summary>
		private void FilterFunction(QuatatoFilterData filterData)
		{
			ApplyFilter(filterData);
			_filterProgressManager.OnFilterApplied();
		}
	}
}
