/*
 * Moves the leaf views of a nested grid layout into a maximized slot and a panel of minimized
 * views, and puts them back on restore. A static dictionary keyed by the maximized ContentControl
 * remembers, for each element, the grid it was taken from. The first MaximizeView fills it, and
 * later calls reuse it to reshuffle only the slot and the panel. RestoreView re-adds each element
 * to its grid and then drops the entry, while UnregisterView drops the entry without re-adding
 * anything. All callers in the process share this state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Controls;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Presentation.Imaging3D
{
    public static class MaximizedViewHelper
    {
        /// <summary>
        /// The outer key is the maximized ContentControl; the inner map goes from each moved
        /// element to the ResizableGrid it was removed from.
        /// </summary>
        private static readonly Dictionary<ContentControl, Dictionary<FrameworkElement, ResizableGrid>> _restoreInfo = new Dictionary<ContentControl, Dictionary<FrameworkElement, ResizableGrid>>();

        internal static void MaximizeView(FrameworkElement itemToMaximize, ContentControl maximizedPart, Panel minimizedParts, ResizableGrid originalGrid)
        {
            // note that the restore info may be empty, this can happen when switching between 3D and 3DPlus
            var restoreInfo = LookupRestoreInfo(maximizedPart);

            //if we are maximized twice we restore from cache instead
            if (restoreInfo.Count != 0)
            {
                // The layout grid was already emptied on the first call, so only the slot and the
                // panel are rearranged from the remembered elements.
                ReorderMaximizedView(maximizedPart, minimizedParts, restoreInfo.Keys.ToList(), itemToMaximize);
            }
            else
            {
                CreateMaximizedView(maximizedPart, minimizedParts, originalGrid, itemToMaximize, restoreInfo);
            }
        }

        internal static void RestoreView(ContentControl maximizedPart)
        {
            // The indexer throws KeyNotFoundException when MaximizeView never ran for this part.
            // Children.Add appends, so each element goes to the end of its original grid's
            // children.
            foreach (var frameworkElementToRestoreInfo in _restoreInfo[maximizedPart])
            {
                frameworkElementToRestoreInfo.Value.Children.Add(frameworkElementToRestoreInfo.Key);
            }

            _restoreInfo.Remove(maximizedPart);
        }

        internal static void UnregisterView(ContentControl maximizedPart)
        {
            //It is possible that view is not in restore list, such that we do not have to do anything
            if (_restoreInfo.ContainsKey(maximizedPart))
            {
                _restoreInfo.Remove(maximizedPart);
            }
        }

        private static Dictionary<FrameworkElement, ResizableGrid> LookupRestoreInfo(ContentControl maximizedPart)
        {
            if (!_restoreInfo.ContainsKey(maximizedPart))
            {
                // Creates an empty entry on first lookup, which is the case MaximizeView treats as
                // not yet maximized.
                _restoreInfo.Add(maximizedPart, new Dictionary<FrameworkElement, ResizableGrid>());
            }

            return _restoreInfo[maximizedPart];
        }

        private static void CreateMaximizedView(ContentControl maximizedPart, Panel minimizedParts, ResizableGrid originalGrid, FrameworkElement itemToMaximize, Dictionary<FrameworkElement, ResizableGrid> restoreInfo)
        {
            RemoveViewsFromDefaultLayout(originalGrid, restoreInfo);

            foreach (var uiElementToGrid in restoreInfo.Keys)
            {
                if (uiElementToGrid != itemToMaximize)
                {
                    // Every removed leaf except the item to maximize goes into the minimized
                    // panel, in the dictionary's key order.
                    minimizedParts.Children.Add(uiElementToGrid);
                }
            }

            maximizedPart.Content = itemToMaximize;
        }

        private static void ReorderMaximizedView(ContentControl maximizedPart, Panel minimizedParts, List<FrameworkElement> allItems, FrameworkElement maximizedItem)
        {
            // In WPF an element can have only one logical parent, so the slot and the panel are
            // emptied first to let each element be added again.
            maximizedPart.Content = null;
            minimizedParts.Children.Clear();

            // If the item to maximize is not among the remembered elements, all of them go to the
            // panel and the item is still shown in the slot.
            allItems.Where(item => item != maximizedItem).ForEach(min => minimizedParts.Children.Add(min));
            maximizedPart.Content = maximizedItem;
        }

        /// <summary>
        /// Walks the grid tree depth first, recursing into nested ResizableGrid children before
        /// handling the current grid. It then removes each child that is neither a GridSplitter nor
        /// a ResizableGrid and records the grid it came from; splitters and grids stay in place.
        /// </summary>
        private static void RemoveViewsFromDefaultLayout(ResizableGrid grid, Dictionary<FrameworkElement, ResizableGrid> restoreInfo)
        {
            //recursively down in tree
            grid.Children.OfType<ResizableGrid>().ForEach(e => RemoveViewsFromDefaultLayout(e, restoreInfo));

            //root nodes maximized 
            grid.Children.OfType<FrameworkElement>().Where(i => !(i is GridSplitter) && !(i is ResizableGrid)).ToList().ForEach(uiElement =>
            {
                // The leaves were copied with ToList beforehand, because removing from Children
                // while enumerating it would invalidate the enumeration.
                grid.Children.Remove(uiElement);
                // Dictionary.Add throws on a duplicate key; this runs only while the entry is
                // empty, and each element has a single parent grid, so no key repeats.
                restoreInfo.Add(uiElement, grid);
            });
        }
    }
}
