using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace VelnoLin.Presentation.Common
{
    public static class VisualTreeTools
    {
        /// <summary>
        /// Finds the first descendant <see cref="Panel"/> that has the property
        /// <see cref="Panel.IsItemsHost"/> set to true.
        /// </summary>
        /// <param name="obj">Object to look for a descendant <see cref="Panel"/>
        /// with IsItemsHost set to true.</param>
        /// <returns>The Panel instance that has 'IsItemsHost' set to 'true'
        /// or null if none is found.</returns>
        public static Panel FindItemsHost(DependencyObject obj)
        {
            // The search is depth first in child order, so the first IsItemsHost panel found wins
            // even when a nearer one sits in a later sibling branch.
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(obj); i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null)
                {
                    if (child is Panel host)
                    {
                        if (host.IsItemsHost)
                            return host;
                    }

                    // A Panel that is not the items host is still searched, because the host may
                    // be nested inside it.
                    var result = FindItemsHost(child);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Traverse the visual tree to find an ancestor with a given type.
        /// </summary>
        public static TParent TryFindParent<TParent>(FrameworkElement child, FrameworkElement stopAtParent = null)
            where TParent : FrameworkElement
        {
            TParent parent = null;

            // Searching starts at the visual parent of child, which is itself never tested.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            // The walk ends with null when stopAtParent is reached, and it goes to the root when
            // stopAtParent is null or never appears.
            while (parentObject != null && parentObject != stopAtParent)
            {
                // The parent reached here is tested before the next step up, so the immediate
                // parent of child is compared to TParent first.
                parent = parentObject as TParent;

                if (parent != null)
                    break;
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }

            return parent;
        }

        /// <summary>
        /// Traverse the logical tree to find an ancestor with a given type.
        /// </summary>
        public static TParent TryFindLogicalParent<TParent>(FrameworkElement child, FrameworkElement stopAtParent)
            where TParent : FrameworkElement
        {
            TParent parent = null;

            // Where there is no visual parent, the walk falls back to the logical parent so that
            // it can pass over elements that are outside the visual tree, such as popup content.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child) ?? LogicalTreeHelper.GetParent(child);
            while (parentObject != null && parentObject != stopAtParent)
            {
                // This step has the same order as the visual walk: each parent is tested against
                // TParent before stepping up.
                parent = parentObject as TParent;

                if (parent != null)
                    break;

                parentObject = (parentObject is Visual || parentObject is Visual3D ? VisualTreeHelper.GetParent(parentObject) : null) ?? LogicalTreeHelper.GetParent(parentObject);
            }

            return parent;
        }

        public static T FindChildByDataContext<T>(this DependencyObject obj, object dataContext) where T : FrameworkElement
        {
            if (obj == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // DataContext is compared by reference, so an equal but separate instance does not
                // match.
                if (child != null && child is T && ((T)child).DataContext == dataContext)
                    return (T) child;
                T childItem = FindChildByDataContext<T>(child, dataContext);
                if (childItem != null)
                    return childItem;
            }
            return null;
        }

        public static T FindChild<T>(DependencyObject obj) where T : FrameworkElement
        {
            if (obj == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;
                T childItem = FindChild<T>(child);
                if (childItem != null)
                    return childItem;
            }
            return null;
        }

        public static IEnumerable<T> FindChildren<T>(DependencyObject obj) where T : FrameworkElement
        {
            var list = new List<T>();
            if (obj == null)
                return list;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // A match is not searched further, so T elements nested inside another T are left
                // out of the result.
                if (child is T)
                    list.Add((T) child);
                else
                    list.AddRange(FindChildren<T>(child));
            }
            return list;
        }

        public static T FindParent<T>(DependencyObject obj) where T : FrameworkElement
        {
            if (obj == null)
                return null;

            // Only the visual tree is walked, so an element with no visual parent gives null.
            var parent = VisualTreeHelper.GetParent(obj);
            if (parent == null)
                return null;

            if (parent is T)
                return parent as T;

            return FindParent<T>(parent);
        }
    }
}
