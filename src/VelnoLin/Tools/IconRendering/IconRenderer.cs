/*
 * Renders one icon into a raw pixel buffer by building a small WPF layout on a dedicated STA
 * thread and copying out its rendered pixels. Render starts that thread with an IconRendererData
 * object, which is the only state the two threads share. ExecuteRenderingAsync is the thread entry
 * point: it checks that object and runs ExecuteRendering, which stores the buffer in Result. Any
 * exception is captured into Exception instead of escaping the thread, and after Join returns,
 * Render reads those two properties to either return the result or throw.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Windows;

namespace VelnoLin.Tools.IconRendering
{
    /// <summary>
    /// Provides functionality to render wpf icon definitions to binary buffers of icon bitmaps.
    /// </summary>
    public abstract class IconRenderer
    {
        /// <summary>
        /// Milliseconds Render waits for the rendering thread to finish, so 30 seconds.
        /// </summary>
        private const int IconRendererThreadTimeOut = 30000;

        /// <summary>
        /// Renders an icon from a given icon renderer data object.
        /// </summary>
        /// <param name="renderData">icon renderer data object which specifies the icon to render and some other rendering properties.</param>
        /// <returns>icon renderer result</returns>
        /// <exception cref="System.InvalidOperationException">Thrown if any other error occured during icon rendering.</exception>
        /// <exception cref="System.TimeoutException">Thrown if the rendering method does not terminate in expected time.</exception> 
        public static IconRendererResult Render(IconRendererData renderData)
        {
            // Rendering runs on a new thread set to STA, since WPF elements require a
            // single-threaded apartment; as a foreground thread it can keep the process alive
            // until it ends.
            var iconRendererThread = new Thread(ExecuteRenderingAsync)
            {
                Name = "IconRendererThread",
                IsBackground = false
            };
            iconRendererThread.SetApartmentState(ApartmentState.STA);
            // renderData becomes the state argument of ExecuteRenderingAsync; once Join returns,
            // the worker's writes to Result and Exception are visible here.
            iconRendererThread.Start(renderData);

            if (!iconRendererThread.Join(IconRendererThreadTimeOut))
            {
                // The reason string reaches the worker as ThreadAbortException.ExceptionState,
                // which ExecuteRenderingAsync appends to its trace message. The timeout is thrown
                // without waiting for the aborted thread to end.
                iconRendererThread.Abort("Thread is terminated due to timeout!");
                throw new TimeoutException(string.Format("The thread with name {0} and id {1} did not terminate after specified amount of time.", 
                                   iconRendererThread.Name, iconRendererThread.ManagedThreadId));
            }
            
            // Failure is checked before completion, and the captured exception becomes the inner
            // exception with its original stack trace.
            if (renderData.Failed)
            {
                throw new InvalidOperationException(string.Format("Executing icon rendering in STA thread with name {0} and id {1} failed.", 
                                   iconRendererThread.Name, iconRendererThread.ManagedThreadId), 
                                   renderData.Exception.SourceException);
            }
            if (renderData.Completed)
                return renderData.Result;

            // Reached when the thread ended with neither a result nor a captured exception.
            throw new InvalidOperationException(string.Format("Executing icon rendering in STA thread with name {0} and id {1} failed for unknown reason.", 
                                   iconRendererThread.Name, iconRendererThread.ManagedThreadId));
        }

        /// <summary>
        /// Sizes the icon to about 5% of the maximum area, never below 32 per side, and adds a
        /// 6-unit border scaled the same way. Example: MaxWidth 1920, MaxHeight 1080 and a 16x16
        /// high-contrast icon give 96 and 54, scale min(6, 3.375) = 3.375, border 20.25, and a
        /// final size of (int)(54 + 40.5) = 94 by 94.
        /// </summary>
        private static void ExecuteRendering(object renderData)
        {
            IconRendererData data = (IconRendererData)renderData;

            int width = Math.Max(32, (int)(data.MaxWidth * 0.05));
            int height = Math.Max(32, (int)(data.MaxHeight * 0.05));

            // The scale comes from the high-contrast icon's pixel size even when the normal icon
            // is drawn; taking the smaller ratio makes both sides fit.
            double iconScale = Math.Min((double)width / data.IconInfo.HighContrastIcon.PixelWidth,
                                        (double)height / data.IconInfo.HighContrastIcon.PixelHeight);

            double iconBorderSpace = 6 * iconScale;
            double totalIconBorderSpace = iconBorderSpace * 2;

            width = (int)(data.IconInfo.HighContrastIcon.PixelWidth * iconScale + totalIconBorderSpace);
            height = (int)(data.IconInfo.HighContrastIcon.PixelHeight * iconScale + totalIconBorderSpace);

            Grid renderPanel = new Grid();
            // create cols
            renderPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(width) });

            // create rows
            renderPanel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(height) });

            // For any format other than Bgra32, the panel gets an opaque background of gray level
            // TransparentGray on all three channels, filling the area around the icon.
            if (data.Format != PixelFormats.Bgra32)
            {
                renderPanel.Background = new SolidColorBrush(Color.FromRgb(data.TransparentGray, data.TransparentGray, data.TransparentGray));
            }

            // Uniform stretch fits the icon inside the margin while keeping its aspect ratio.
            Viewbox viewBox = new Viewbox() { Stretch = Stretch.Uniform };

            Image iconImage = new Image() { Margin = new Thickness(iconBorderSpace) };

            if (data.UseHighContrastIcon)
                iconImage.Source = data.IconInfo.HighContrastIcon;
            else
                iconImage.Source = data.IconInfo.Icon;

            viewBox.Child = iconImage;

            renderPanel.Children.Add(viewBox);
            Grid.SetColumn(viewBox, 0);
            Grid.SetRow(viewBox, 0);

            // The panel is not hosted in a window, so layout is run by hand; Measure and Arrange
            // must come before reading ActualWidth and ActualHeight and before rendering.
            renderPanel.Measure(new Size(width, height));

            renderPanel.Arrange(new Rect(0, 0, width, height));

            width = (int)renderPanel.ActualWidth;
            height = (int)renderPanel.ActualHeight;

            // At 96 DPI one layout unit is one pixel, so the bitmap matches width and height;
            // rendering always targets Pbgra32 and is converted afterwards.
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(width, height,
                                        96, 96, PixelFormats.Pbgra32);
            renderBitmap.Render(renderPanel);
            renderPanel.UpdateLayout();

            // Bytes per row, with bits per pixel rounded up to whole bytes: Bgra32 gives 4 bytes,
            // so 94 pixels take 376 bytes.
            int stride = width * ((data.Format.BitsPerPixel + 7) / 8);
            // Converts into the requested format with no palette and an alpha threshold of 0.
            var formattedBitmap = new FormatConvertedBitmap(renderBitmap, data.Format, null, 0.0);
            formattedBitmap.Freeze();
            byte[] imageData = new byte[stride * height];
            formattedBitmap.CopyPixels(imageData, stride, 0);
            // Setting Result is the last step, so Completed turns true only after the buffer is
            // fully filled.
            data.Result = new IconRendererResult(imageData, width, height, stride, data.Format);
        }

        /// <summary>
        /// Thread entry point that lets no exception leave the thread; failures are traced and,
        /// when the data object is known, stored in it for Render to rethrow.
        /// </summary>
        private static void ExecuteRenderingAsync(object state)
        {
            IconRendererData renderData = null;
            try
            {
                renderData = state as IconRendererData;
                // With the wrong state type renderData stays null, so the exception below is only
                // traced, not stored.
                if (renderData == null)
                {
                    Thread currentThread = Thread.CurrentThread;
                    throw new ArgumentException(string.Format("The thread with name {0} and id {1} terminated itself abnormally due", 
                                       currentThread.Name, currentThread.ManagedThreadId) + 
                                       string.Format(" to invalid state data. Given state object is of wrong type. Type must be {0}.", 
                                       typeof(IconRendererData)), nameof(state));
                }
                ExecuteRendering(renderData);
                return;
            }
            catch (ThreadAbortException e)
            {
                Thread thread = Thread.CurrentThread;
                string message = string.Format("The thread with name {0} and id {1} terminated abnormally by call to the abortion method.", 
                                       thread.Name, thread.ManagedThreadId);
                // ExceptionState holds the reason passed to Abort, such as the timeout message
                // from Render.
                if (e.ExceptionState != null)
                {
                    message += string.Format(" Additional data is given by the exception state: {0}", e.ExceptionState);
                }
                Trace.TraceWarning(message, e);
                if (renderData != null)
                {
                    renderData.Exception = ExceptionDispatchInfo.Capture(e);
                }
                // Cancels the pending abort so the thread ends through the return below instead of
                // the exception being rethrown at the end of this catch block.
                Thread.ResetAbort();
                return;
            }
            catch (Exception e)
            {
                Thread thread = Thread.CurrentThread;
                Trace.TraceWarning(string.Format("The thread with name {0} and id {1} terminated abnormally.", 
                                       thread.Name, thread.ManagedThreadId), e);
                if (renderData != null)
                {
                    renderData.Exception = ExceptionDispatchInfo.Capture(e);
                }
                return;
            }
            finally
            {
                // Runs on every exit path; Dispatcher.CurrentDispatcher creates a dispatcher for
                // this thread if it has none, and that dispatcher is then shut down.
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            }
        }
    }
}
