/*
 * Turns the WPF element held in Context into a frozen bitmap. Render reads the element once and
 * returns a 1x1 blank for null. Otherwise it runs DoRender through the UI dispatcher context and
 * passes the result to LimitSize. DoRender sizes the bitmap from the element's actual layout size
 * and leaves it blank for elements that are unmeasured or detached. It then freezes the bitmap so
 * it can leave the UI thread.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelnoLin.Presentation.Common.Rendering
{
    public class FrameworkElementRenderer : Contracts.Rendering.IFrameworkElementRenderer
    {
        private readonly ILogger _logger;
        private readonly IUIDispatcherContext _uiDispatcher;
       
        public FrameworkElementRenderer(ILoggerService loggerService, IUIDispatcherContext uiDispatcher)
        {
            _logger = loggerService.GetLogger(GetType());
            _uiDispatcher = uiDispatcher;
        }

        /// <summary>
        /// Set before calling Render, which copies it into a local once, so a later change doesn't
        /// affect a call already running.
        /// </summary>
        private FrameworkElement context;
        public FrameworkElement Context 
        { 
            get => context; 
            set => context = value; 
        }

        /// <summary>
        /// Defaults to checking the visual tree, so a parentless element yields a blank bitmap.
        /// </summary>
        public BitmapSource Render(Size sizeLimit)
        {
            return Render(sizeLimit, true);                
        }

        public BitmapSource Render(Size sizeLimit, bool checkVisualtree)
        {
            var model = Context;

            _logger.DebugFormat("Render called for {0} with size limit {1}.", model, sizeLimit);

            RenderTargetBitmap renderTargetBitmap = null;

            // A null element gets a 1x1 blank bitmap without going through the dispatcher.
            if (model == null)
            {
                _logger.WarnFormat("FrameworkElement to render is null: {0}", model);

                renderTargetBitmap = new RenderTargetBitmap(1, 1, 96, 96, PixelFormats.Pbgra32);
                return renderTargetBitmap;
            }

            // DoRender reads layout and draws the element, both UI-thread work, so it goes through
            // the dispatcher; the out bitmap lands in the captured local.
            _uiDispatcher.Invoke(() =>
            {
                DoRender(model, out renderTargetBitmap, checkVisualtree);
            });

            return renderTargetBitmap.LimitSize(sizeLimit);
        }
        
        /// <summary>
        /// Assigns the out bitmap on every normal return, drawn or blank, before either freeze
        /// point.
        /// </summary>
        public void DoRender(FrameworkElement model, out RenderTargetBitmap renderTargetBitmap, bool checkVisualtree)
        {
            int width = 0, height = 0;
            bool renderToTarget = true;

            // ensures all Bindings are applied
            WPFHelper.FlushPendingBindingOperations();

            // Casting truncates, e.g. an ActualWidth of 120.7 gives 120 pixels; at 96 DPI one
            // device-independent unit is one pixel.
            width = (int) model.ActualWidth;
            height = (int) model.ActualHeight;

            // An element not yet laid out reports zero size, and a RenderTargetBitmap needs at
            // least one pixel per side, so a 1x1 target is made and left undrawn.
            if (width == 0 || height == 0)
            {
                renderToTarget = false;
                width = 1;
                height = 1;

                _logger.WarnFormat(
                    "FrameworkElement rendering workaround took effect: " +
                    $"ActualWidth/Height={model.ActualWidth}/{model.ActualHeight}, " +
                    $"IsInitialized={model.IsInitialized}, IsLoaded={model.IsLoaded}");
            }

            renderTargetBitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

            // An element with no parent is likely detached; the blank bitmap is frozen and
            // returned.
            if (checkVisualtree && VisualTreeHelper.GetParent(model) == null)
            {
                _logger.WarnFormat(
                    "Framework element might have been removed from the visual tree! Rendering is skipped!");

                if (renderTargetBitmap.CanFreeze)
                {
                    renderTargetBitmap.Freeze();
                }

                return;
            }

            if (renderToTarget)
            {
                renderTargetBitmap.Render(model as Visual);
            }

            // A frozen bitmap is read-only and can be used from threads other than the UI thread.
            if (renderTargetBitmap.CanFreeze)
            {
                renderTargetBitmap.Freeze();
            }

            model.UpdateLayout();
        }

        public void Dispose()
        {
        }
    }
}
