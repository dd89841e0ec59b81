using System;
using System.Collections;
using System.Collections.Generic;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A list that runs its change action after every change. Within a bulk change (<see cref="BeginBulkChange"/>)
    /// the action runs once, when the outermost bulk change is disposed, and only if the list changed.
    /// </summary>
    public class ChangeActionList<T> : IBulkChangeCapableList<T>, IReadOnlyList<T>, IFenterixReadOnlyList<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly Action _changeAction;
        private int _bulkChangeDepth;
        private bool _changedInBulkChange;

        public ChangeActionList(Action changeAction)
        {
            _changeAction = changeAction;
        }

        /// <summary>
        /// Starts with the given items; filling it runs no change action.
        /// </summary>
        public ChangeActionList(Action changeAction, IEnumerable<T> items) : this(changeAction)
        {
            if (items != null)
            {
                _items.AddRange(items);
            }
        }

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        bool IFenterixReadOnlyList<T>.Any => _items.Count > 0;

        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                _items[index] = value;
                Changed();
            }
        }

        public IDisposable BeginBulkChange()
        {
            _bulkChangeDepth++;
            return new DisposableHandle(EndBulkChange);
        }

        public void Add(T item)
        {
            _items.Add(item);
            Changed();
        }

        public void AddRange(IEnumerable<T> items)
        {
            _items.AddRange(items);
            Changed();
        }

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            Changed();
        }

        public bool Remove(T item)
        {
            if (!_items.Remove(item))
            {
                return false;
            }

            Changed();
            return true;
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
            Changed();
        }

        public void Clear()
        {
            _items.Clear();
            Changed();
        }

        public bool Contains(T item) => _items.Contains(item);

        public int IndexOf(T item) => _items.IndexOf(item);

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Changed()
        {
            if (_bulkChangeDepth > 0)
            {
                _changedInBulkChange = true;
                return;
            }

            _changeAction?.Invoke();
        }

        private void EndBulkChange()
        {
            if (--_bulkChangeDepth > 0 || !_changedInBulkChange)
            {
                return;
            }

            _changedInBulkChange = false;
            _changeAction?.Invoke();
        }
    }
}
