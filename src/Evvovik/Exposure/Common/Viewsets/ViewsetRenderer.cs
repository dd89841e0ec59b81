using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using Evvovik.Exposure.Common.Properties;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using System;
using VelnoLin.Tools.Types;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Exposure.Common.Viewsets
{
    /// <summary>
    /// Renderer for viewset
    /// </summary>
    /// <seealso cref="ViewsetView" />
    public class ViewsetRenderer : IViewsetRenderer
    {
        /// <summary>
        /// Default dots per inch of rendering target bitmaps
        /// </summary>
        private const double DEFAULT_BITMAP_DPI = 96;

        #region Fields and properties

        /// <summary>
        /// Strategy to render single viewbox
        /// </summary>
        private readonly IViewboxRenderStrategy _viewboxRenderStrategy;

        /// <summary>
        /// Gets or sets a value indicating whether anatomical regions are rendered FDI.
        /// </summary>
        /// <value><c>true</c> if rendering anatomical regions are rendered FDI; otherwise, <c>false</c>.</value>
        public static bool IsDentalChartFdi { get; internal set; }

        #endregion
        
        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewsetRenderer"/> class.
        /// </summary>
        /// <param name="viewboxRenderStrategy">Strategy to render single viewbox</param>
        /// <param name="siteManager">The site manager for accessing the dental chart standard.</param>
        public ViewsetRenderer(IViewboxRenderStrategy viewboxRenderStrategy, ISiteManager siteManager)
        {
            _viewboxRenderStrategy = viewboxRenderStrategy;
            // IsDentalChartFdi is static, so building any renderer overwrites the flag that every
            // instance and every item uses. The site setting is read once here; later changes are
            // seen only after a new renderer is constructed.
            IsDentalChartFdi = siteManager.IsDentalChartFDI;
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Transforms the specified viewset instance to rendering item view model.
        /// </summary>
        /// <param name="viewBoxDto">The viewset instance item.</param>
        /// <param name="renderIcon">A value indicating whether icon is rendered.</param>
        /// <param name="renderPreview">A value indicating whether preview is rendered.</param>
        /// <returns>The corresponding <see cref="IRenderingItemViewModel"/>.</returns>
        protected IRenderingItemViewModel TransformRenderingItem(ViewBoxDto viewBoxDto, bool renderIcon,
            bool renderPreview)
        {
            // Slots whose image GUID is Guid.Empty get a null image, and the render strategy is
            // not called for them. Region strings are parsed with the FDI flag as it stands at
            // call time.
            return new RenderingItemViewModel(
                viewBoxDto.MediaDescriptorLogicalName,
                viewBoxDto.SensorRotation.TransformSensorOrientation(),
                viewBoxDto.Frame.TransformRectangle(),
                viewBoxDto.OrderPosition,
                viewBoxDto.AssociatedImageGuid,
                Guid.Empty == viewBoxDto.AssociatedImageGuid
                    ? null
                    : _viewboxRenderStrategy.Render(viewBoxDto.AssociatedImageGuid),
                ClassicRegionCollection.SafeDeserialize(viewBoxDto.AnatomicRegion)
                    .Select(item => AnatomicRegion.CreateFromString(item, IsDentalChartFdi))
            )
            {
                // Each item carries the same icon and preview flags as the parent view model.
                // Callers pass flags that are already made exclusive, so at most one is true.
                IsIconRendering = renderIcon,
                IsPreviewRendering = renderPreview
            };
        }
        
        /// <summary>
        /// Renders a desired viewset.
        /// </summary>
        /// <param name="viewsetDto">The desired viewset.</param>
        /// <returns>Rendered viewset as bitmap.</returns>
        public BitmapSource Render(ViewsetDto viewsetDto)
        {
            // This overload renders at the normed width with neither icon nor preview styling.
            return Render(viewsetDto, false, false, ViewsetDefinitions.NormedScale);
        }
        
        /// <summary>
        /// Renders a desired viewset.
        /// </summary>
        /// <param name="viewsetDto">The desired viewset.</param>
        /// <param name="renderIcon">A value indicating whether icon is rendered.</param>
        /// <param name="renderPreview">A value indicating whether preview is rendered.</param>
        /// <returns>Rendered viewset as bitmap.</returns>
        public BitmapSource Render(ViewsetDto viewsetDto, bool renderIcon, bool renderPreview)
        {
            return Render(viewsetDto, renderIcon, renderPreview, ViewsetDefinitions.NormedScale);
        }
        
        /// <summary>
        /// Renders a desired viewset.
        /// </summary>
        /// <param name="viewsetDto">The desired viewset.</param>
        /// <param name="desiredWidth">The desired width.</param>
        /// <returns>Rendered viewset as bitmap.</returns>
        public BitmapSource Render(ViewsetDto viewsetDto, double desiredWidth)
        {
            return Render(viewsetDto, false, false, desiredWidth);
        }
        
        /// <summary>
        /// Renders a desired viewset.
        /// </summary>
        /// <param name="viewsetDto">The desired viewset.</param>
        /// <param name="renderIcon">A value indicating whether icon is rendered.</param>
        /// <param name="renderPreview">A value indicating whether preview is rendered.</param>
        /// <param name="desiredWidth">The desired width.</param>
        /// <returns>Rendered viewset as bitmap.</returns>
        public BitmapSource Render(ViewsetDto viewsetDto, bool renderIcon, bool renderPreview, double desiredWidth)
        {
            // make this unambigous, icon rendering does not work when preview rendering is enabled otherwise
            renderIcon = renderIcon && !renderPreview;

            // compute width to height ratio of the viewset
            VelnoLin.Data.Dto.Viewsets.Size totalSize = viewsetDto.TotalSize;
            // A 400 x 300 viewset gives a ratio of 0.75, so a desired width of 200 is measured as
            // 200 x 150. A zero or negative dimension falls back to a ratio of 1, which gives a
            // square target.
            double heightWidthRatio = 0d < totalSize.Width && 0d < totalSize.Height
                ? totalSize.Height / totalSize.Width
                : 1d;

            // prepare desired size for measure
            System.Windows.Size measureSize = new System.Windows.Size(desiredWidth, desiredWidth * heightWidthRatio);

            // create network of view models
            RenderingViewModel view = new RenderingViewModel(
                viewsetDto.AssociatedMediaDescriptorName,
                viewsetDto.TotalSize.TransformSize(),
                viewsetDto.ViewBoxes.Select(item => TransformRenderingItem(item, renderIcon, renderPreview)).ToList()
            )
            {
                // The view model gets the adjusted flags, so when preview is requested icon
                // rendering is already false.
                IsIconRendering = renderIcon,
                IsPreviewRendering = renderPreview
            };
            
            // prepare viewset view for rendering
            ViewsetView visualViewset = new ViewsetView
            {
                ViewModel = view
            };

            // render...            
            visualViewset.Measure(measureSize);
            // Arrange uses the measured size at the origin. UpdateLayout then forces a complete
            // layout pass, so ActualWidth and ActualHeight are valid before the bitmap is sized
            // from them.
            visualViewset.Arrange(new System.Windows.Rect(measureSize));
            visualViewset.UpdateLayout();
            // Actual sizes are truncated to whole pixels, so 149.7 becomes 149. At 96 DPI one
            // device-independent unit maps to one pixel, so the bitmap matches the layout size.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)visualViewset.ActualWidth, (int)visualViewset.ActualHeight, DEFAULT_BITMAP_DPI, DEFAULT_BITMAP_DPI, PixelFormats.Pbgra32);
            bitmap.Render(visualViewset);
            
            // freeze it for use in UI thread            
            bitmap.Freeze();
            visualViewset.UpdateLayout();
            return bitmap;
        }

        #endregion
    }
}
