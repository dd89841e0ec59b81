using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Base of the timeline's 3D items (images, their mirrors, the date labels): a model of its own
    /// and further 3D children.
    /// </summary>
    public abstract class ImagePresenterControlBase : UiElement3DCollection<Visual3D>
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(Model3D), typeof(ImagePresenterControlBase), new PropertyMetadata(null, (d, e) => ((ImagePresenterControlBase)d).Visual3DModel = (Model3D)e.NewValue));

        public Model3D Model
        {
            get { return (Model3D)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
    }
}
