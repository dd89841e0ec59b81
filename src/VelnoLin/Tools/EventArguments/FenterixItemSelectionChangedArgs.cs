using System;
namespace VelnoLin.Tools.EventArguments
{
    /// <summary>
    /// A structure for relaying a selection change for an Item or Object.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FenterixItemSelectionChangedArgs<T> : EventArgs
    {
        /// <summary>
        /// The item and its selection state are fixed at construction; no setters are exposed, so
        /// handlers only read them.
        /// </summary>
        private T _item;
        private bool _isSelected;

        public FenterixItemSelectionChangedArgs(T item, bool isSelected)
        {
            _item = item;
            _isSelected = isSelected;
        }

        /// <summary>
        /// The item to change selection state for.
        /// </summary>
        public T Item => _item;

        /// <summary>
        /// If true, the selected state is enabled for the specified <see cref="Item"/>.
        /// </summary>
        public bool IsSelected => _isSelected;
    }
}
