/*
 * Adapts MediaFrameTemplateFactory to WPF's DataTemplateSelector so XAML can choose media-frame
 * templates. The container is ignored, and each selector creates its own factory and dictionary.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Scenes3D.Tools
{
    public class MediaFrameTemplateSelector : DataTemplateSelector
    {
        private readonly MediaFrameTemplateFactory _factory;

        public MediaFrameTemplateSelector()
        {
            _factory = new MediaFrameTemplateFactory();
        }
        
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return _factory.SelectTemplate(item);
        }
    }
}
