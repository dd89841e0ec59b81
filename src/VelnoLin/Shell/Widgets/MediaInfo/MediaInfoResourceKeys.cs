/*
 * Defines the component resource keys that XAML resources in the media info widget are registered
 * under and that code looks them up by.
 */
using System.Windows;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    /// <summary>
    /// Contains all resource keys for accessing defined resources in the media info widget.
    /// </summary>
    public abstract class MediaInfoResourceKeys
    {
        /// <summary>
        /// Each key pairs this type with its own field name, so every key is distinct; the template
        /// selector maps item types to the editable, editable-and-split, anatomic region editor and
        /// default template keys.
        /// </summary>
        public static readonly ComponentResourceKey MediaInfoItemTemplateSelectorKey = new ComponentResourceKey(typeof(MediaInfoResourceKeys), nameof(MediaInfoItemTemplateSelectorKey));
        public static readonly ComponentResourceKey MediaInfoItemDefaultTemplateKey = new ComponentResourceKey(typeof(MediaInfoResourceKeys), nameof(MediaInfoItemDefaultTemplateKey));
        public static readonly ComponentResourceKey MediaInfoItemEditableTemplateKey = new ComponentResourceKey(typeof(MediaInfoResourceKeys), nameof(MediaInfoItemEditableTemplateKey));
        public static readonly ComponentResourceKey MediaInfoItemEditableAndSplitTemplateKey = new ComponentResourceKey(typeof(MediaInfoResourceKeys), nameof(MediaInfoItemEditableAndSplitTemplateKey));
        public static readonly ComponentResourceKey MediaInfoItemAnatomicRegionEditorTemplateKey = new ComponentResourceKey(typeof(MediaInfoResourceKeys), nameof(MediaInfoItemAnatomicRegionEditorTemplateKey));
    }
}
