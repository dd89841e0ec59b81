using System;
using System.Collections.Generic;

namespace VelnoLin.Tools
{
    /// <summary>
    /// An observable that keeps the values pushed into it: each observer gets the values pushed so far when it
    /// subscribes, then every later one, until it disposes its subscription.
    /// </summary>
    public class CachedObservable<T> : IObservable<T>
    {
        private readonly List<T> _values = new List<T>();
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            T[] cached;
            lock (_observers)
            {
                _observers.Add(observer);
                cached = _values.ToArray();
            }

            foreach (var value in cached)
                observer.OnNext(value);

            return new DisposableHandle(() => { lock (_observers) _observers.Remove(observer); });
        }

        /// <summary>
        /// Keeps the value and hands it to every observer.
        /// </summary>
        public void OnNext(T value)
        {
            IObserver<T>[] observers;
            lock (_observers)
            {
                _values.Add(value);
                observers = _observers.ToArray();
            }

            foreach (var observer in observers)
                observer.OnNext(value);
        }
    }
}
