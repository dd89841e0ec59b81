/*
 * Walks the WPF visual tree. Descendants lazily yields every visual descendant of an element, but
 * not the element itself, and reads each level's children through VisualTreeAdapter, which wraps
 * VisualTreeHelper.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Presentation.MediaDisplay
{
    public static class TreeExtensions
    {
        public static IEnumerable<DependencyObject> Descendants(this DependencyObject item)
        {
            foreach (DependencyObject child in new VisualTreeAdapter(item).Children())
            {
                yield return child;
                // The recursion is depth-first pre-order. For A with children B and C, where B has
                // child D, A.Descendants() yields B, D, C.
                foreach (DependencyObject d in child.Descendants())
                    yield return d;
            }
        }

        #region Inner Types

        public class VisualTreeAdapter : ILinqTree<DependencyObject>
        {            
            public VisualTreeAdapter(DependencyObject item)
            {
                _item = item;
            }

            public IEnumerable<DependencyObject> Children()
            {
                // The child count is read once, when enumeration starts.
                int count = VisualTreeHelper.GetChildrenCount(_item);
                for (int i = 0; i < count; i++)
                    yield return VisualTreeHelper.GetChild(_item, i);
            }

            public DependencyObject Parent => VisualTreeHelper.GetParent(_item);
            private DependencyObject _item;
        }

        public interface ILinqTree<T>
        {
            IEnumerable<T> Children();
            T Parent { get; }
        }

        #endregion
    }
}
