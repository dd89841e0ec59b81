using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    /// <summary>
    /// Contains the DataTemplate to display a media info item.
    /// </summary>
    public class MediaInfoItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Selects a DataTemplate based on the type of the item.
        /// </summary>
        /// <param name="item">Instance used to determine the type of media info item.</param>
        /// <param name="container">Dependency object container.</param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Without a FrameworkElement there is nowhere to look up resources, so the base
            // selection is used.
            if (!(container is FrameworkElement element))
                return base.SelectTemplate(item, container);

            var key = GetComponentResourceKey(item);
                
            // TryFindResource returns null for a missing key, so an undefined template leaves the
            // item without a template instead of throwing.
            return element.TryFindResource(key) as DataTemplate;
        }

        /// <summary>
        /// Order matters if an item matches several of these types: the first match wins. Every
        /// unknown item type falls back to the default template.
        /// </summary>
        private static ComponentResourceKey GetComponentResourceKey(object item)
        {
            if (item is MediaInfoItemEditableDap)
            {
                return MediaInfoResourceKeys.MediaInfoItemEditableAndSplitTemplateKey;
            }

            if(item is MediaInfoItemTitle)
            {
                return MediaInfoResourceKeys.MediaInfoItemEditableTemplateKey;
            }

            if(item is MediaInfoAnatomicRegionEditor)
            {
                return MediaInfoResourceKeys.MediaInfoItemAnatomicRegionEditorTemplateKey;
            }

            return MediaInfoResourceKeys.MediaInfoItemDefaultTemplateKey;
        }
    }
}
