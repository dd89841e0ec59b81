using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// A 3D element whose typed children are its visual children: what Children holds is drawn and
    /// hit-tested under this element's transform, in the order of the collection.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public class UiElement3DCollection<T> : TranslatableUIElement3D where T : Visual3D
    {
        private readonly List<T> _attached = new List<T>();

        public UiElement3DCollection()
        {
            Children = new ObservableCollection<T>();
            Children.CollectionChanged += (sender, e) => SynchronizeVisualChildren();
        }

        public ObservableCollection<T> Children { get; }

        protected override int Visual3DChildrenCount => Children.Count;

        protected override Visual3D GetVisual3DChild(int index) => Children[index];

        /// <summary>
        /// Compares with the children attached so far, so a reset or a move is handled like any
        /// other change.
        /// </summary>
        private void SynchronizeVisualChildren()
        {
            foreach (var child in _attached.Except(Children).ToList())
            {
                RemoveVisual3DChild(child);
                _attached.Remove(child);
            }

            foreach (var child in Children.Except(_attached).ToList())
            {
                AddVisual3DChild(child);
                _attached.Add(child);
            }
        }
    }
}
