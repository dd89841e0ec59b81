/*
 * Renders a media frame model to a frozen bitmap through a WPF view that is built on the UI
 * dispatcher. Setting Context stores the model under a lock and then creates a view model and a
 * templated MediaFrameViewBase on the dispatcher thread. Render reads the model's size, position,
 * zoom and panning, has that view draw itself, and converts between DPI and millimetres per pixel.
 * Render depends on the view that setting Context creates. Dispose queues disposal of the view and
 * clearing of the context on the dispatcher without waiting for them.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Tools;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Scenes3D.Rendering
{
    public sealed class MediaFrameModelRenderer : IRendererInternal<IMediaFrameModel>, IMediaFrameModelRenderer
    {
        /// <summary>
        /// Guards only reads and writes of _context; _mediaFrameView and _isDisposed are accessed
        /// without it.
        /// </summary>
        private readonly object _contextLock;
        private readonly ILogger _logger;
        private readonly IMediaFrameViewModelFactory _viewModelFactory;
        private readonly MediaFrameTemplateFactory _mediaFrameTemplateFactory;
        private readonly IUIDispatcherContext _uiDispatcher;
        /// <summary>
        /// Assigned on the UI dispatcher thread in CreateView and CleanUpView, and used by Render
        /// inside a dispatcher call.
        /// </summary>
        private MediaFrameViewBase _mediaFrameView;
        private IMediaFrameModel _context;
        private bool _isDisposed;

        public MediaFrameModelRenderer(ILoggerService loggerService, IMediaFrameViewModelFactory viewModelFactory, MediaFrameTemplateFactory mediaFrameTemplateFactory, IUIDispatcherContext uiDispatcher)
        {
            _contextLock = new object();
            _logger = loggerService.GetLogger(GetType());
            _viewModelFactory = viewModelFactory;
            _mediaFrameTemplateFactory = mediaFrameTemplateFactory;
            _uiDispatcher = uiDispatcher;
        }

        public IMediaFrameModel Context
        {
            get
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                lock (_contextLock)
                {
                    return _context;
                }
            }
            set
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                lock (_contextLock)
                {
                    // Only one model may be stored; setting a second one throws before anything is
                    // replaced.
                    if (_context != null)
                    {
                        throw new Exception("Context is already set.");
                    }

                    _context = value;
                }

                // Called outside the lock, so CreateView reads the model again through the getter.
                CreateView();
            }
        }

        /// <summary>
        /// The dispatcher delegate cannot throw a template mismatch to this thread directly, so it
        /// records the error in invalidTypeException, and the error is thrown after Invoke returns.
        /// </summary>
        private void CreateView()
        {
            IMediaFrameModel frame = Context;
            Exception invalidTypeException = null;

            try
            {
                _uiDispatcher.Invoke(() =>
                {
                    // prepare view model and view
                    IMediaFrameViewModel viewModel = _viewModelFactory.CreateViewModel(frame);
                    object createdTemplate = _mediaFrameTemplateFactory.SelectTemplate(viewModel).LoadContent();

                    _mediaFrameView = createdTemplate as MediaFrameViewBase;

                    if (_mediaFrameView != null)
                    {
                        _mediaFrameView.ViewModel = viewModel;
                        return;
                    }

                    // When the template result is not a MediaFrameViewBase, the view model's Model
                    // is set to null before the error is built.
                    if (viewModel != null)
                    {
                        ((IViewModel<IMediaFrameModel>)viewModel).Model = null;
                    }

                    invalidTypeException =
                        new FenterixInvalidTypeException("The data template used to create the media frame did not deliver an object of type " + typeof(MediaFrameViewBase).FullName + "but " + (createdTemplate is null
                            ? "NULL"
                            : "an object of type " + createdTemplate.GetType().FullName) + " instead.");
                });
            }
            catch (Exception ex)
            {
                _logger.Error("Invoke call on dispatcher thread for creating media frame view failed.", ex);
                // Rethrowing keeps the original stack trace; the setter then fails, but the stored
                // model stays set.
                throw;
            }

            // The mismatch is thrown outside the try so it is not logged as a dispatcher failure.
            // On success, the code then waits for a Background-priority no-op on the view's
            // dispatcher, which returns only after work queued at higher priority has run.
            if (invalidTypeException != null)
            {
                throw invalidTypeException;
            }

            // NOP on dispatcher thread in order to give the renderer the chance to create
            // the TextureWrapper on the correct thread
            _mediaFrameView.Dispatcher.Invoke(DispatcherPriority.Background,
                (Action)(() => _logger.Debug("Done with NOP on " + Context.Guid)));
        }

        /// <summary>
        /// BeginInvoke only queues the work, so the view is disposed and the context cleared later
        /// on the UI thread; the catch covers only a failure to queue.
        /// </summary>
        private void CleanUpView()
        {
            try
            {
                _uiDispatcher.BeginInvoke(() =>
                {
                    _logger.Info($"Dispose: {_mediaFrameView?.ViewModel?.Model?.Guid}");

                    _mediaFrameView?.Dispose();
                    _mediaFrameView = null;

                    lock (_contextLock)
                    {
                        _context = null;
                    }
                });
            }
            catch (Exception ex)
            {
                _logger.Error("Invoke call on dispatcher thread for cleaning-up media frame view failed.", ex);
            }
        }

        /// <summary>
        /// Repeated calls return early. The object is marked disposed at once, before the queued
        /// clean-up runs, so Context and Render throw from then on.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                CleanUpView();
            }

            _isDisposed = true;
        }

        public BitmapSource Render(Size sizeLimit)
        {
            // Passes no desired DPI and discards the DPI that is actually used.
            return Render(sizeLimit, VisualScaling.Default, null, out double _);
        }

        public BitmapSource Render(Size sizeLimit, VisualScaling overlayScaling, double? desiredDPI, out double actualDPI)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            var model = Context;
            _logger.DebugFormat("Rendering {0} with size limit {1}, overlay scaling {2}",
                model.Guid, sizeLimit, overlayScaling);
            double resultingResolution = 0d;
            BitmapSource bitmapSource = null;
            // 25.4 / desiredDPI turns DPI into millimetres per pixel, since an inch is 25.4 mm, so
            // 96 DPI gives about 0.2646. A null desired DPI stays null through the lifted
            // arithmetic.
            _uiDispatcher.Invoke(() => _mediaFrameView.RenderToBitmapSource(
                                     new FrameState(new Size(model.Width, model.Height),
                                         new Point(model.X, model.Y), model.Zoom,
                                         model.Panning), sizeLimit, overlayScaling, 25.4 / desiredDPI, out resultingResolution, out bitmapSource));
            // Converts the view's millimetres per pixel back to DPI, so 0.2646 gives about 96; the
            // bitmap is re-tagged with this value on both axes.
            double finalRes = 25.4 / resultingResolution; 
            BitmapSource result = bitmapSource.ChangeDpi(finalRes, finalRes);
            // A frozen BitmapSource can be read from threads other than the UI thread that drew
            // it.
            result.Freeze();
            actualDPI = finalRes;
            return result;
        }

        /// <summary>
        /// Runs the disposing path, which queues the view clean-up on the dispatcher.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
