using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.Configuration;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools
{
	/// <summary>
	/// This is a helper class for rendering brushes. 
	/// </summary>
	internal static class TimelineBrushGenerator
	{
		/// <summary>
		/// brush borders
		/// </summary>
		public enum BrushBorderType
		{
			/// <summary>
			/// no brush border
			/// </summary>
			None,

			/// <summary>
			/// selected border
			/// </summary>
			Selected,

			/// <summary>
			/// previewed border
			/// </summary>
			Previewed
		}
		
		#region fields

		/// <summary>
		/// pixel dimension
		/// </summary>
		private const int PIXEL_DIMENSION = 150;

		/// <summary>
		/// the reflection opacity mask
		/// </summary>
		private static readonly LinearGradientBrush REFLECTION_OPACITY_MASK;

		/// <summary>
		/// size to render
		/// </summary>
		private static readonly int RENDERING_DIMENSION;

		/// <summary>
		/// image scale to PIXEL_DIMENSION
		/// </summary>
		private static readonly double DIMENSION_SCALE;

		/// <summary>
		/// the render grid
		/// </summary>
		private static Grid _renderGrid;
		
		/// <summary>
		/// the brush render control
		/// </summary>
		private static Grid _brushRenderControl;

		/// <summary>
		/// the previewed path
		/// </summary>
		private static Path _previewedPath;

		/// <summary>
		/// the selected path
		/// </summary>
		private static Path _selectedPath;

		/// <summary>
		/// the brush key
		/// </summary>
		private static object _brushKey = new object();

		/// <summary>
		/// the key
		/// </summary>
		private static object _key = new object();

		/// <summary>
		/// the render grid presenter control
		/// </summary>
		private static TimelineItem _renderGridPresenterControl;

		#endregion fields

		#region constructors

		/// <summary>
		/// Initializes the <see cref="TimelineBrushGenerator"/> class.
		/// </summary>
		static TimelineBrushGenerator()
		{
			// Rendered bitmaps are this many pixels square; the 150-unit layout is scaled down to
			// it by DIMENSION_SCALE.
			RENDERING_DIMENSION = TimelineConfiguration.TimelineBrushSize;
			DIMENSION_SCALE = 1;

			// Opaque black at the bottom fading to transparent at the middle, so a reflection
			// shows only its lower half fading upward.
			REFLECTION_OPACITY_MASK = new LinearGradientBrush(
				Colors.Black,
				Colors.Transparent,
				new Point(0, 1),
				new Point(0, 0));
			REFLECTION_OPACITY_MASK.GradientStops[1].Offset = 0.5;
			REFLECTION_OPACITY_MASK.Freeze();

			// On 32-bit systems the reduced size is used and the scale is recomputed; on 64-bit
			// the scale stays 1 even when the configured size differs from 150.
			if (!Environment.Is64BitOperatingSystem)
			{
				RENDERING_DIMENSION = TimelineConfiguration.ReducedTimelineBrushSize;
				// Example: a reduced size of 75 gives 75 / 150 = 0.5.
				DIMENSION_SCALE = (double)RENDERING_DIMENSION / PIXEL_DIMENSION;
			}
		}
		#endregion constructors

		#region properties

		/// <summary>
		/// Gets the render grid presenter control.
		/// </summary>
		/// <value>
		/// The render grid presenter control.
		/// </value>
		private static TimelineItem RenderGridPresenterControl
		{
			get
			{
				// Controls are bound to the dispatcher thread that created them, so a cached
				// instance is reused only on that thread and rebuilt on any other.
				if (_renderGridPresenterControl != null && Thread.CurrentThread == _renderGridPresenterControl.Dispatcher.Thread)
				{
					return _renderGridPresenterControl;
				}

				// ApplyTemplate is called up front so template parts exist before the control is
				// rendered off-screen.
				_renderGridPresenterControl = new TimelineItem();
				_renderGridPresenterControl.ApplyTemplate();

				return _renderGridPresenterControl;
			}
		}

		/// <summary>
		/// Creates the grid used for off-screen rendering.
		/// </summary>
		/// <returns>Returns the grid.</returns>
		private static Grid RenderGrid
		{
			get
			{
				// Same thread check as the presenter control; the grid and its child must share
				// one dispatcher.
				if (_renderGrid != null && Thread.CurrentThread == _renderGrid.Dispatcher.Thread)
				{
					return _renderGrid;
				}

				// Measure and Arrange by hand because this grid never joins a visual tree, so
				// layout would otherwise never run.
				_renderGrid = new Grid();
				_renderGrid.Children.Add(RenderGridPresenterControl);

				// Formatting off-screen rendering area
				_renderGrid.Measure(new Size(PIXEL_DIMENSION, PIXEL_DIMENSION));
				_renderGrid.Arrange(new Rect(0, 0, PIXEL_DIMENSION, PIXEL_DIMENSION));

				// Refreshes the grid so template is applied
				_renderGrid.UpdateLayout();
				return _renderGrid;
			}
		}

		/// <summary>
		/// Gets the brush render control.
		/// </summary>
		/// <value>
		/// The brush render control.
		/// </value>
		private static Grid BrushRenderControl
		{
			get
			{
				// Rebuilt per dispatcher thread like the other off-screen controls.
				if (_brushRenderControl != null && Thread.CurrentThread == _brushRenderControl.Dispatcher.Thread)
				{
					return _brushRenderControl;
				}

				_brushRenderControl = new Grid();
	
				// Formatting off-screen rendering area
				_brushRenderControl.Measure(new Size(PIXEL_DIMENSION, PIXEL_DIMENSION));
				_brushRenderControl.Arrange(new Rect(0, 0, PIXEL_DIMENSION, PIXEL_DIMENSION));

				// Refreshes the grid so template is applied
				_brushRenderControl.UpdateLayout();

				return _brushRenderControl;
			}
		}

		/// <summary>
		/// Gets the previewed path.
		/// </summary>
		/// <value>
		/// The previewed path.
		/// </value>
		private static Path PreviewedPath
		{
			get
			{
				// Cached per dispatcher thread like the off-screen controls, so a Path is only
				// reused on the thread that created it.
				if (_previewedPath == null || Thread.CurrentThread != _previewedPath.Dispatcher.Thread)
				{
					_previewedPath = GeneratePath(Application.Current.Resources["Sidexis_ColorBrush_StyleColor16"] as Brush);
				}

				return _previewedPath;
			}
		}

		/// <summary>
		/// Gets the selected path.
		/// </summary>
		/// <value>
		/// The selected path.
		/// </value>
		private static Path SelectedPath
		{
			get
			{
				if (_selectedPath == null || Thread.CurrentThread != _selectedPath.Dispatcher.Thread)
				{
					_selectedPath = GeneratePath(Application.Current.Resources["Sidexis_ColorBrush_StyleColor13"] as Brush);
				}

				return _selectedPath;
			}
		}
		#endregion properties

		#region methods

		/// <summary>
		/// Generates the preview image for the <see cref="T:Brush"/> object provided.
		/// </summary>
		/// <param name="initialBrush">The initial brush.</param>
		/// <param name="forReflection">if set to <c>true</c> indicates if this is for reflection.</param>
		/// <param name="borderType">Type of the border.</param>
		/// <returns>updated brush</returns>
		public static Brush Generate(Brush initialBrush, bool forReflection, BrushBorderType borderType)
		{
			// Both Generate overloads share static controls; the lock serializes use of this grid
			// while it is mutated and rendered.
			lock (_brushKey)
			{
				// A null source gives a null brush, so GenerateBrushSet fills every entry with
				// null for a null input.
				if (initialBrush == null)
					return null;

				BrushRenderControl.OpacityMask = forReflection ? REFLECTION_OPACITY_MASK : null;
				BrushRenderControl.Background = initialBrush;
				// Removes the border path from the previous call so it is not rendered again.
				BrushRenderControl.Children.Clear();

				if (borderType.Equals(BrushBorderType.Previewed))
				{
					BrushRenderControl.Children.Add(PreviewedPath);
				}
				else if (borderType.Equals(BrushBorderType.Selected))
				{
					BrushRenderControl.Children.Add(SelectedPath);
				}

				// Generate bitmap
				BrushRenderControl.RenderTransform = new ScaleTransform(DIMENSION_SCALE, DIMENSION_SCALE);
				BrushRenderControl.UpdateLayout();
				// 96 DPI keeps one device-independent unit equal to one pixel.
				var bmp = new RenderTargetBitmap(RENDERING_DIMENSION, RENDERING_DIMENSION, 96.0, 96.0, PixelFormats.Pbgra32);
				bmp.Render(BrushRenderControl);

				BrushRenderControl.UpdateLayout();

				// Converts bitmap to a brush
				return ConvertToBrush(bmp);
			}
		}

		/// <summary>
		/// Generates the preview image for the <see cref="T:ITimelineItemViewModelBase"/> object provided.
		/// </summary>
		/// <param name="tivm">The tivm.</param>
		/// <param name="previewImage">The preview image.</param>
		/// <param name="forReflection">if set to <c>true</c> indicates if this is for reflection.</param>
		/// <returns>
		/// updated brush
		/// </returns>
		public static Brush Generate(ITimelineItemViewModelBase tivm, BitmapImage previewImage, bool forReflection)
		{
			// This overload uses a different lock from the brush overload because it mutates
			// different static controls.
			lock (_key)
			{
				RenderGrid.OpacityMask = forReflection ? REFLECTION_OPACITY_MASK : null;

				// Refresh view
				RenderGridPresenterControl.DataContext = null;
				RenderGridPresenterControl.DataContext = tivm;
				RenderGridPresenterControl.Content = tivm;

				BitmapImage image = null;

				var item = tivm as TimelineItemViewModelBase;
				if (item != null)
				{
					image = item.BigIcon as BitmapImage;
				}

				DataTemplate dataTemplate = null;

				// Update content template
				if (tivm != null)
				{
					DataTemplateKey dataTemplateKey = new DataTemplateKey(tivm.GetType());
					// Uses the implicit DataTemplate registered for the runtime type of the view
					// model; if none is found, the previous template is kept.
					dataTemplate = Application.Current.TryFindResource(dataTemplateKey) as DataTemplate;
				}

				if (dataTemplate != null)
				{
					RenderGridPresenterControl.ContentTemplate = dataTemplate;
				}

				// An explicit preview image wins; otherwise the view model's big icon is used when
				// it is a BitmapImage.
				RenderGridPresenterControl.Image = previewImage ?? image;
				RenderGridPresenterControl.ApplyTemplate();

				// Generate bitmap
				RenderGrid.RenderTransform = new ScaleTransform(DIMENSION_SCALE, DIMENSION_SCALE);
				RenderGrid.UpdateLayout();
				var bmp = new RenderTargetBitmap(RENDERING_DIMENSION, RENDERING_DIMENSION, 96.0, 96.0, PixelFormats.Pbgra32);
				bmp.Render(RenderGrid);

				RenderGrid.UpdateLayout();

				// Converts bitmap to a brush
				return ConvertToBrush(bmp);
			}
		}

		/// <summary>
		/// Generates the brush set for the <see cref="TimelineItem"/>.
		/// </summary>
		/// <param name="withoutBorder">The without border.</param>
		/// <returns>Created brush dictionary</returns>
		public static BrushDictionary GenerateBrushSet(Brush withoutBorder)
		{
			// The outer key is the border type and the inner key says whether the brush is for the
			// reflection. The plain non-reflected entry is the input brush itself, not a
			// re-render.
			return new BrushDictionary
					   {
						   { BrushBorderType.None, new Dictionary<bool, Brush> { { false, withoutBorder }, { true, Generate(withoutBorder, true, BrushBorderType.None) } } },
						   { BrushBorderType.Selected, new Dictionary<bool, Brush> { { false, Generate(withoutBorder, false, BrushBorderType.Selected) }, { true, Generate(withoutBorder, true, BrushBorderType.Selected) } } },
						   { BrushBorderType.Previewed, new Dictionary<bool, Brush> { { false, Generate(withoutBorder, false, BrushBorderType.Previewed) }, { true, Generate(withoutBorder, true, BrushBorderType.Previewed) } } }
					   };
		}

		/// <summary>
		/// Converts to brush.
		/// </summary>
		/// <param name="bmp">The BMP.</param>
		/// <returns>created brush</returns>
		private static Brush ConvertToBrush(RenderTargetBitmap bmp)
		{
			// Stride is rounded up to whole bytes; for Pbgra32 and 150 pixels that is (150*32+7)/8
			// = 600.
			int rawStride = (bmp.PixelWidth * bmp.Format.BitsPerPixel + 7) / 8;
			var rawImage = new byte[bmp.PixelHeight * rawStride];
			bmp.CopyPixels(rawImage, rawStride, 0);

			// Copying into a frozen BitmapSource gives a brush that can cross threads, and lets
			// the render target be cleared and dropped.
			var bitmapSource = BitmapSource.Create(
					bmp.PixelWidth,
					bmp.PixelHeight,
					96.0,
					96.0,
					bmp.Format,
					null,
					rawImage, rawStride);
			bitmapSource.Freeze();
			bmp.Clear();

			var imageBrush = new ImageBrush(bitmapSource);
			imageBrush.Stretch = Stretch.Fill;
			if (imageBrush.CanFreeze)
				imageBrush.Freeze();

			return imageBrush;
		}

		/// <summary>
		/// Generates a border around the rendering.
		/// </summary>
		/// <param name="brush">The brush.</param>
		/// <returns>The created path.</returns>
		private static Path GeneratePath(Brush brush)
		{
			// Width and height are one less than 150 and the margin is 0.5 so the 1-unit stroke
			// stays inside the bitmap edges.
			return new Path
					   {
						   Margin = new Thickness(0.5),
						   Stroke = brush,
						   Data = Geometry.Parse("M106,20.5 L92,0.5 L30.5,0.5 L22,0.5 L7,0.5 L5.5,0.5 C3,0.5 0.5,3 0.5,5.5 L0.5,11.22 L0.5,21.5 L0.5,149.5 L149.5,149.5 L149.5,20.5 L106,20.5"),
						   Stretch = Stretch.Uniform,
						   Width = PIXEL_DIMENSION - 1,
						   Height = PIXEL_DIMENSION - 1,
						   StrokeThickness = 1.0
					   };
		}
		#endregion methods

		#region brush dictionary

		/// <summary>
		/// contains all brushes for the timeline item
		/// </summary>
		public class BrushDictionary : Dictionary<BrushBorderType, Dictionary<bool, Brush>>
		{
			/// <summary>
			/// Returns null instead of throwing when either key is missing.
			/// </summary>
			public Brush Get(BrushBorderType type, bool mirror = false)
			{
				Dictionary<bool, Brush> mirrorDictionary;
				if (TryGetValue(type, out mirrorDictionary) == false)
					return null;

				Brush brush;
				if (mirrorDictionary.TryGetValue(mirror, out brush) == false)
					return null;

				return brush;
			}
		}
		#endregion
	}
}
