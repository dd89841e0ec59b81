/*
 * Wraps a FrameworkContentElement inside a FrameworkElement through one Content dependency
 * property, and the ContentProperty attribute lets the wrapped element be written as the XAML
 * child.
 */
using System.Windows;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    [System.Windows.Markup.ContentProperty("Content")]
    public class ReportFragment : FrameworkElement
    {
        private static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content",
            typeof(FrameworkContentElement),
            typeof(ReportFragment),
            new PropertyMetadata(null)
            );
        public FrameworkContentElement Content
        {
            get { return (FrameworkContentElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }
}
