/*
 * An Image that gets its bitmap from an ImageProvider rather than from a fixed source. Measuring
 * asks the provider for a desired size, and arranging renders the bitmap at the final size. The
 * last provider and size rendered are cached under a lock, so the bitmap is regenerated only when
 * either one changes. Changing the provider updates Stretch; if the control has already been
 * arranged, it also re-renders at the last arranged size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public sealed class ReportImage : Image
    {
        public static readonly DependencyProperty ImageItemProperty = DependencyProperty.Register("ImageItem", typeof(ImageProvider), typeof(ReportImage), new UIPropertyMetadata(OnImageChanged));

        private readonly object _lock = new object();
        private ImageProvider _imageItemForWhichImageWasRendered;
        /// <summary>
        /// Size.Empty marks that no arrange has happened yet, and HandleImageChanged leaves
        /// rendering to the first arrange in that case.
        /// </summary>
        private Size _renderedSize = Size.Empty;

        public ImageProvider ImageItem
        {
            get { return (ImageProvider) GetValue(ImageItemProperty); }
            set { SetValue(ImageItemProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // An unbounded dimension is replaced by 1024 by 1024 before the provider is asked.
            // With no provider, the desired size is 0 by 0.
            if (double.IsPositiveInfinity(availableSize.Width) || double.IsPositiveInfinity(availableSize.Height))
            {
                availableSize = new Size(1024, 1024);
            }
            return ImageItem?.Measure(availableSize) ?? new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (ImageItem == null)
            {
                return new Size();
            }
            lock (_lock)
            {
                if (_imageItemForWhichImageWasRendered != ImageItem || _renderedSize != finalSize)
                {
                    Source = ImageItem.Get(finalSize);
                    _imageItemForWhichImageWasRendered = ImageItem;
                    _renderedSize = finalSize;
                }

               
            }
            if (!ImageItem.Stretch)
            {
                // No stretch. Use image size instead of container size.
                return new Size(Source.Width, Source.Height);
            }
            return finalSize;
        }

        private static void OnImageChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            (dependencyObject as ReportImage)?.HandleImageChanged();
        }

        private void HandleImageChanged()
        {
            if (ImageItem == null)
            {
                return;
            }
            // Stretch follows the provider's flag, Uniform or None, which matches the size
            // ArrangeOverride reports for each case.
            Stretch = ImageItem.Stretch ? Stretch.Uniform : Stretch.None;
            lock (_lock)
            {
                // Check if recaluclation is required
                if (_imageItemForWhichImageWasRendered == ImageItem)
                {
                    return;
                }
                if (_renderedSize.IsEmpty)
                {
                    return;
                }
                Source = ImageItem.Get(_renderedSize);
                _imageItemForWhichImageWasRendered = ImageItem;
            }
        }
    }
}
