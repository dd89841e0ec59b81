using VelnoLin.Infrastructure.Core.Assertions;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    /// <summary>
    /// DataTemplateSelector, which applies a DataTemplate based on 
    /// the TargetType of that DataTemplate.
    /// It is looking the DataTemplate up in the Resources.
    /// </summary>
    public class TypeMappedTemplateSelector : DataTemplateSelector
    {
        public string DefaultResourceKey { get; set; } 

        /// <summary>
        /// Picks the template whose resource key is the item's runtime type, searched from the
        /// container upwards; if none is found and DefaultResourceKey is set, that key is tried
        /// instead.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;

            // Returns null for a non-FrameworkElement container or a null item, leaving WPF to its
            // default template choice.
            if (element == null || item == null)
                return null;

            // Only the exact runtime type is looked up; templates keyed by a base type or
            // interface are not matched.
            var template = element.TryFindResource(item.GetType()) as DataTemplate;

            if (template == null)
            {
                if (!string.IsNullOrWhiteSpace(DefaultResourceKey))
                {
                    return element.TryFindResource(DefaultResourceKey) as DataTemplate;
                }

                return null;
            }

            return template; 
        }
    }
}
