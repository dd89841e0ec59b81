/*
 * Wraps any given object as the content of a XAML-defined user control, which serves as a popup's
 * child.
 */
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for ContextPopupContainer.xaml
    /// </summary>
    public partial class ContextPopupContainer : UserControl
    {
        public ContextPopupContainer(object content)
        {
            InitializeComponent();
            // InitializeComponent must run first, because it creates innerContent.
            innerContent.Content = content;
        }
    }
}
