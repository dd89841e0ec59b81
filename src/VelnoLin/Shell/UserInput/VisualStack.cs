/*
 * Keeps UI layers as children of one WPF Grid, where later children draw on top. A parallel list
 * records whether each layer lets the application close. Each method locks the instance so both
 * collections change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Shell.UserInput
{
    internal class VisualStack
    {
        private readonly Grid _grid = new Grid();
        private readonly List<VisualStackElement> _layers = new List<VisualStackElement>();

        public object View => _grid;

        public void AddLayer(object layer, bool isAppClosable)
        {
            lock (this)
            {
                _grid.Children.Add((UIElement)layer);
                _layers.Add(new VisualStackElement(layer, isAppClosable));
            }
        }

        public void RemoveLayer(object element)
        {
            lock (this)
            {
                var visual = (UIElement)element;

                if (!_grid.Children.Contains(visual))
                {
                    // Throws before either collection changes when the element was never added or
                    // was already removed.
                    throw new Exception("Element is not a member of the collection.");
                }

                _grid.Children.Remove(visual);
                // `==` on object compares references, so this finds the entry holding this exact
                // instance.
                var visualStackElement = _layers.Single(x => x.Visual == element);
                _layers.Remove(visualStackElement);
            }
        }

        public IEnumerable<object> GetBottomUpLayers()
        {
            lock (this)
            {
                // Copied into a new list so callers can enumerate it after the lock is released;
                // the order is insertion order, bottom layer first.
                return _grid.Children.Cast<object>().ToList();
            }
        }

        public IReadOnlyCollection<VisualStackElement> GetElements()
        {
            lock (this)
            {
                // This is the live list, not a copy, so later AddLayer or RemoveLayer calls change
                // what the caller holds.
                return _layers;
            }
        }

        public bool HasViews()
        {
            return ElementCount() > 0;
        }

        public int ElementCount()
        {
            lock (this)
            {
                return _grid.Children.Count;
            }
        }
    }
}
