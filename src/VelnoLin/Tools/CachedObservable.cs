using System;
using System.Reactive.Subjects;

namespace VelnoLin.Tools
{
    /// <summary>
    /// An observable that keeps the values pushed into it: each observer gets the values pushed so far when it
    /// subscribes, then every later one, until it disposes its subscription (System.Reactive's replay subject).
    /// </summary>
    public class CachedObservable<T> : IObservable<T>
    {
        private readonly ReplaySubject<T> _values = new ReplaySubject<T>();

        public IDisposable Subscribe(IObserver<T> observer) => _values.Subscribe(observer);
    }
}
