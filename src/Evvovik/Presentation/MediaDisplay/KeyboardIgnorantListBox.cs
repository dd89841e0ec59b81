using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// Derives from a System.Windows.Controls.ListBox and ignores keyboard events
    /// </summary>
    public class KeyboardIgnorantListBox : ListBox
    {
        /// <summary>
        /// Initializes the DefaultStyleKeyProperty
        /// </summary>
        static KeyboardIgnorantListBox()
        {
            // Makes the control look up a theme style keyed by this type instead of the ListBox
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyboardIgnorantListBox), new FrameworkPropertyMetadata(typeof(KeyboardIgnorantListBox)));
        }

        /// <summary>
        /// Not calling base skips ListBox key handling such as navigation and selection. e.Handled
        /// is left unchanged, so the event keeps routing.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {            
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {            
        }       
    }
}
