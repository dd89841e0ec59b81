using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Evvovik.Sidexis.Business.Common.Tools;
using System.ComponentModel;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Business.MediaCompare
{
    // wraps PropertySynchronizer, adding threadsave operations
    internal class ThreadedPropertySynchronizer<T> where T : class, INotifyPropertyChanged
    {
        private readonly PropertySynchronizer<T> _inner;
        private object _lock = new object();
       
        // items to remove are stored in this list
        // they cannot be removed as long as some property change events are in the queue of the sync-thread. They would cause an exception
        private List<T> _toRemove = new List<T> ();

        public ThreadedPropertySynchronizer(PropertySynchronizer<T> inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// A pending removal for the same object is cancelled instead of adding it again, since the
        /// object is still in the inner synchronizer.
        /// </summary>
        public void Add(T toSync)
        {
            lock (_lock)
            {
                // check if object is due for removal. this could be the case if this method is called
                // after Remove has been called but before the object has actually been removed from the synchronization
                if (_toRemove.Contains(toSync))
                {
                    // Only one deferred entry is removed, so repeated deferred removals need
                    // matching adds.
                    _toRemove.Remove(toSync);
                    return;
                }
                _inner.Add(toSync);
            }
        }

        /// <summary>
        /// Removal is deferred rather than failing when the inner synchronizer throws, and the
        /// object stays in the list.
        /// </summary>
        public void Remove(T toSync)
        {
            lock (_lock)
            {
                // Add and Remove share one lock, so the pending list and the inner synchronizer
                // change together.
                try
                {
                    _inner.Remove(toSync);
                }
                catch (FenterixInvalidOperationException)
                {
                    // apparently the object cannot be removed safely.
                    // adding object to toRemove list to remove it later.
                   _toRemove.Add(toSync);
                }
            }
        }
        
        /// <summary>
        /// Unlike Add and Remove, these calls do not take the lock.
        /// </summary>
        public void AddSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda, Func<T, T, TProperty, TProperty, TProperty, TProperty> mappingFunction)
        {
            _inner.AddSyncProperty(propertyLambda, mappingFunction);
        }

        public void PauseSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda, bool paused)
        {
            _inner.PauseSyncProperty(propertyLambda, paused);
        }
    }
}
