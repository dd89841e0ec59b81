using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend
{
    /// <summary>
    /// Keeps the latest notifications of one registered callback, at most as many as its buffer
    /// size; once full, each new item pushes out the oldest one.
    /// </summary>
    internal class CircularBuffer<T>
    {
        private readonly Queue<T> _items;
        private readonly int _capacity;

        public CircularBuffer(int capacity)
        {
            _capacity = capacity;
            _items = new Queue<T>();
        }

        public bool IsFull => _items.Count >= _capacity;

        public void Add(T item)
        {
            if (_capacity <= 0)
            {
                return;
            }

            if (IsFull)
            {
                _items.Dequeue();
            }

            _items.Enqueue(item);
        }

        /// <summary>
        /// The items held, oldest first.
        /// </summary>
        public IEnumerable<T> Latest()
        {
            return _items.ToList();
        }

        public void Clear()
        {
            _items.Clear();
        }
    }
}
