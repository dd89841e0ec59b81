using System.Collections.Generic;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// A double ended-queue data structure. First, elements can be
    /// added to the front or back queue. Second, you can allow for
    /// handling the stack as a fifo (first in, first out) and lifo
    /// (last in, first out).
    /// Third, you can limit the maximum size of the list, so you always can
    /// be sure you have a maximum of n elements.
    /// </summary>
    public class Deque<T> : List<T>
    {

        /// <summary>
        /// The maximum size of this data structure
        /// </summary>
        int m_iMaxSize = 10;

        /// <summary>
        /// Return the maximum size of this dequeue.
        /// </summary>
        public int GetMaxSize()
        {
            return m_iMaxSize;
        }

        /// <summary>
        /// return the last element of queue. Element will remain
        /// in the queue
        /// </summary>
        /// <returns></returns>
        public new T Peek()
        {
           // Hides List members with the same name; throws ArgumentOutOfRangeException when the
           // queue is empty.
           return this[Count - 1];
        }

        /// <summary>
        /// return the first element of queue. Element will remain
        /// in the queue
        /// </summary>
        /// <returns></returns>
        public T Peek_begin()
        {
            // Throws ArgumentOutOfRangeException when the queue is empty.
            return this[0];
        }
        /// <summary>
        /// return the last element of queue and remove it from queue
        /// </summary>
        /// <returns></returns>
        public new T Pop()
        {
            T t = Peek();
            RemoveAt(Count-1);
            return t;
        }

        /// <summary>
        /// return the first element of queue and remove it from queue
        /// </summary>
        /// <returns></returns>
        public T Pop_begin()
        {
            T t = this[0];
            RemoveAt(0);
            return t;
        }

        /// <summary>
        /// Submit a new element. The new element will be
        /// added at the end of queue. If the fixed size
        /// is reached, the first element of te dquue will be
        /// deleted.
        /// </summary>
        public new void Push(T item)
        {
            // Adds first and trims afterwards, so the count never stays above the limit. With a
            // limit of 10, the 11th push removes element 0.
            Add(item);
            // Gets rid of oldest action if limit reached.
            if (Count > GetMaxSize())
            {
                // Only one element is removed, which is enough because each push grows the list by
                // one.
                RemoveAt(0);
            }
        }

        /// <summary>
        /// Set the maximum size of this dequeue.
        /// </summary>
        public void SetMaxSize(int iNewMaxSize)
        {
            //
            // Remove all old element than fit to the new queue
            //
            if (Count > iNewMaxSize)
            {
                // The oldest elements are at the front. Example: count 15 with a new maximum of 10
                // removes the first 5.
                int iDelRange = Count - iNewMaxSize;
                if (iDelRange > 1)
                {
                    RemoveRange(0, iDelRange);
                }
                else
                {
                    RemoveAt(0);
                }
            }

            // A new maximum that is larger does not restore elements removed earlier.
            m_iMaxSize = iNewMaxSize;
        }

    } // Class Deque
}
