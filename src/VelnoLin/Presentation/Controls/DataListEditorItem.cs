using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelnoLin.Presentation.Controls
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "XAML support")]
    public class DataListEditorItem : ListBoxItem
    {
        /// <summary>Initializes the <see cref="DataListEditorItem"/> class.</summary>
        static DataListEditorItem()
        {
            // Override the metadata, so we can use the style that is defined for the class
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataListEditorItem), new FrameworkPropertyMetadata(typeof(DataListEditorItem)));
        }

        /// <summary>Called when the mouse enters the current ListBoxItem.</summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // The base call comes first so the item's own hover state is updated before the list
            // reacts.
            base.OnMouseEnter(e);
            // The item may be hosted by a list of another type or be detached; then the parent is
            // null and nothing is forwarded.
            DataListEditor parent = ItemsControl.ItemsControlFromItemContainer(this) as DataListEditor;
            if (parent != null)
            {
                parent.OnItemEnter(this);
            }
        }

        /// <summary>Called when the mouse leaves the current ListBoxItem.</summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leave is forwarded the same way as enter, so the list sees matched enter and leave
            // calls for each item it hosts.
            base.OnMouseLeave(e);
            DataListEditor parent = ItemsControl.ItemsControlFromItemContainer(this) as DataListEditor;
            if (parent != null)
            {
                parent.OnItemLeave(this);
            }
        }
    }
}
