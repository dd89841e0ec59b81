/*
 * Holds the shared observer list and one observer, so that disposing the returned object removes
 * that observer from the list; a null observer leaves the list untouched.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.ImportModule.InternalWorkflow
{
    public class GenericUnsubscriberClass<T> : IDisposable
    {
        private readonly List<IObserver<T>> _observers;
        private readonly IObserver<T> _observer;

        public GenericUnsubscriberClass(List<IObserver<T>> observers, IObserver<T> observer)
        {
            _observers = observers;
            _observer = observer;
        }

        public void Dispose()
        {
            if (_observer != null) _observers.Remove(_observer);
        }
    }
}
