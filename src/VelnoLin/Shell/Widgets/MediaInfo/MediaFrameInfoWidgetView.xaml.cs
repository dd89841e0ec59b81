using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.MediaInfoWidgets;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    /// <summary>
    /// Custom control showing the media frame info widget; its look comes from the default style
    /// </summary>
    public class MediaFrameInfoWidgetView : Control, IWidgetView, IView<IWidgetViewModel>
    {
        /// <summary>
        /// Registers this type as its own default style key so WPF looks up the control template in
        /// the theme's default style.
        /// </summary>
        static MediaFrameInfoWidgetView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaFrameInfoWidgetView),
                                                     new FrameworkPropertyMetadata(typeof(MediaFrameInfoWidgetView)));
        }

        /// <inheritdoc />
        public IWidgetViewModel ViewModel
        {
            // Throws if the DataContext holds something that is not an IWidgetViewModel.
            get => (IWidgetViewModel)DataContext;

            set => DataContext = value;
        }
    }
}
