/*
 * Keeps a grid column from being dragged narrower than the header's MinWidth. One class handler
 * receives Thumb drag-delta events from every such header and forwards each event to its header.
 * The header checks where the event came from, then raises the column's width to MinWidth, or its
 * own width when it has no column.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// Column header that keeps its column at least at its minimum width.
    /// </summary>
    public class CustomGridViewColumnHeader : GridViewColumnHeader
    {
        /// <summary>
        /// Passing true lets the handler run even after the base header has already marked the drag
        /// event handled.
        /// </summary>
        static CustomGridViewColumnHeader()
        {
            // register DragDelta event handler 
            EventManager.RegisterClassHandler(typeof(CustomGridViewColumnHeader), Thumb.DragDeltaEvent, (DragDeltaEventHandler)OnDragDelta, true);
        }

        private static void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            CustomGridViewColumnHeader columnHeader = sender as CustomGridViewColumnHeader;
            if (columnHeader != null)
            {
                // call instance method
                columnHeader.OnColumnResize(sender, e);
            }
        }

        private void OnColumnResize(object sender, DragDeltaEventArgs e)
        {
            // make sure this is called from resizing Thumb
            Thumb gripper = this.GetTemplateChild("PART_HeaderGripper") as Thumb;
            // Other thumbs inside the header also send DragDelta here, and they are ignored.
            if (e.OriginalSource != gripper)
                return;

            double dragDelta;
            if (Column != null)
            {
                dragDelta = Column.Width;
            }
            else
            {
                dragDelta = Width;
            }

            // Example: with MinWidth 40, a width dragged to 25 becomes 40, and a width of 90 stays
            // 90.
            dragDelta = System.Math.Max(dragDelta, MinWidth); // your minimum width

            if (Column != null)
            {
                if (Column.Width != dragDelta)
                    Column.Width = dragDelta;
            }
            else
            {
                if (Width != dragDelta)
                {
                            Width = dragDelta;
                }
            }
        }
    }
}
