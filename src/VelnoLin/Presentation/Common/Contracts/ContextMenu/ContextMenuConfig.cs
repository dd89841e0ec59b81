using System.Linq;
using System.Windows;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu
{
    /// <summary>
    /// Root of a context menu. Children is assigned only in the constructor, so bindings to it
    /// never see a different collection.
    /// </summary>
    public class ContextMenuConfig
    {
        public ContextMenuConfig() 
        {
            Children = new ContextMenuCollection();
        }

        public ContextMenuCollection Children { get; private set; }

        public void RefreshItems()
        {
            // Refreshes the item states. SynchronizedItemsBehavior calls this each time the menu
            // opens.
            Children.UpdateVisualChildren();
            // A shown item's check state is read anew as well (the separators between categories have no command).
            foreach (var item in Children.ToList())
            {
                if (!item.IsSeparator)
                {
                    item.TriggerUpdate();
                }
            }
        }
    }
}
