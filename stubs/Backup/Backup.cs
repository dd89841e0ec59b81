// A plain stand-in for "Backup", a WPF library of icons and images that one page of this tree names
// (src/Evvovik/Presentation/Diagnosis/DiagnosisView.xaml: an IconPresenter and the Image, ImageSource and Icon markup
// extensions). Neither the library nor its art is in this tree: every image it gives is a blank placeholder of
// 16 x 16 pixels, handed out as an ImageSource where the target takes one and as an Image element elsewhere (for
// content). The IconPresenter shows nothing (the page keeps it collapsed).
namespace Backup
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class IconPresenter : Control
    {
        public static readonly DependencyProperty TargetsProperty = DependencyProperty.Register(
            nameof(Targets), typeof(string), typeof(IconPresenter), new PropertyMetadata(null));

        /// <summary>
        /// The name of the element that the icons are for.
        /// </summary>
        public string Targets
        {
            get { return (string)GetValue(TargetsProperty); }
            set { SetValue(TargetsProperty, value); }
        }
    }

    /// <summary>
    /// An image, by its path in the library (e.g. VisibleInformation/Form_Mixed.png).
    /// </summary>
    public class ImageExtension : MarkupExtension
    {
        public ImageExtension(string path)
        {
            Path = path;
        }

        [ConstructorArgument("path")]
        public string Path { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Placeholder.For(serviceProvider);
        }
    }

    /// <summary>
    /// The source of an image, by its path in the library.
    /// </summary>
    public class ImageSourceExtension : MarkupExtension
    {
        public ImageSourceExtension(string path)
        {
            Path = path;
        }

        [ConstructorArgument("path")]
        public string Path { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Placeholder.Image;
        }
    }

    /// <summary>
    /// An icon, by its file name in the library.
    /// </summary>
    public class IconExtension : MarkupExtension
    {
        public IconExtension(string name)
        {
            Name = name;
        }

        [ConstructorArgument("name")]
        public string Name { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Placeholder.For(serviceProvider);
        }
    }

    internal static class Placeholder
    {
        internal static readonly ImageSource Image = CreateImage();

        /// <summary>
        /// The placeholder as an ImageSource where the target property takes one, else as an Image element.
        /// </summary>
        internal static object For(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var property = target?.TargetProperty as DependencyProperty;
            if (property != null && typeof(ImageSource).IsAssignableFrom(property.PropertyType))
            {
                return Image;
            }

            return new Image { Source = Image, Width = Image.Width, Height = Image.Height };
        }

        private static ImageSource CreateImage()
        {
            const int size = 16;
            var image = BitmapSource.Create(size, size, 96, 96, PixelFormats.Bgra32, null, new byte[size * size * 4], size * 4);
            image.Freeze();
            return image;
        }
    }
}
