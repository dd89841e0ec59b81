using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using VelnoLin.Tools;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Represents an image within a coverflow item
    /// </summary>
    public class TimelineItem : ContentControl
    {
        #region Fields

        /// <summary>
        /// The backing dependency property for Image, so the image can be bound and styled.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyPropertyUtil.Register<BitmapImage, TimelineItem>(e => e.Image);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="TimelineItem" /> type
        /// </summary>
        static TimelineItem()
        {
            // Points the default style key at this type, so the theme style for TimelineItem is
            // used instead of the ContentControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineItem), new FrameworkPropertyMetadata(typeof(TimelineItem)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the image of this timeline item
        /// </summary>
        public BitmapImage Image
        {
            get { return (BitmapImage)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        #endregion
    }
}
