/*
 * Holds four static resource keys that resource definitions and lookups share, so each refers to
 * the same resource.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    public abstract class OpenMediaControlResourceKeys
    {
        /// <summary>
        /// Each key's id is a new object, which equals only itself, so a resource is found only
        /// through this same static field, such as via x:Static in XAML.
        /// </summary>
        public static readonly ComponentResourceKey TabHeaderTemplateKey = new ComponentResourceKey(typeof(OpenMediaControlResourceKeys), new object());

        public static readonly ComponentResourceKey TabContentTemplateKey = new ComponentResourceKey(typeof(OpenMediaControlResourceKeys), new object());

        public static readonly ComponentResourceKey TabContentPanelKey = new ComponentResourceKey(typeof(OpenMediaControlResourceKeys), new object());

        public static readonly ComponentResourceKey WorkspaceTemplateKey = new ComponentResourceKey(typeof(OpenMediaControlResourceKeys), new object());
    }
}
