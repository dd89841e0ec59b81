using System;
using System.Management;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace VelnoLin.Tools.Extensions.Wmi
{
    /// <summary>
    /// WMI extensions for Windows Management Instrumentation (WMI) observables.
    /// </summary>
    public static class WmiExtensions
    {
        /// <summary>
        /// Converts a <see cref="ManagementObjectSearcher"/> into an observable sequence.
        /// </summary>
        /// <typeparam name="T">The type of management object to retrieve.</typeparam>
        /// <param name="searcher">The management object searcher to convert.</param>
        /// <returns>An observable sequence of management objects.</returns>
        public static IObservable<T> ToObservable<T>(this ManagementObjectSearcher searcher) where T : ManagementBaseObject
        {
            if(searcher == null)
            {
                throw new ArgumentNullException(nameof(searcher));
            }

            // Nothing runs until subscription; each subscriber gets its own operation observer and
            // starts its own asynchronous query.
            return Observable.Create<T>(observer =>
            {
                var operatingSystemInfoWatcher = new ManagementOperationObserver();

                var computerObjectStream =
                    Observable.FromEventPattern<ObjectReadyEventHandler, ObjectReadyEventArgs>(
                        handler => operatingSystemInfoWatcher.ObjectReady += handler,
                        handler => operatingSystemInfoWatcher.ObjectReady -= handler);

                var objectCompletedStream =
                    Observable.FromEventPattern<CompletedEventHandler, CompletedEventArgs>(
                        handler => operatingSystemInfoWatcher.Completed += handler,
                        handler => operatingSystemInfoWatcher.Completed -= handler);

                // Subscribing to both event streams before the query starts ensures no early
                // result or completion is missed.
                var objectStream = computerObjectStream.Subscribe(getResult =>
                {
                    try
                    {
                        // A result that is not a T throws here and is reported through OnError
                        // instead of escaping on the event thread.
                        var searchResult = (T)getResult.EventArgs.NewObject;
                        observer.OnNext(searchResult);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }
                });

                // Completed is raised for both success and failure, so its status decides
                // whether the sequence ends with OnCompleted or OnError.
                var completedStream = objectCompletedStream.Subscribe(getResult =>
                {
                    if (getResult.EventArgs.Status != ManagementStatus.NoError)
                    {
                        observer.OnError(new ManagementException("WMI query failed with status " + getResult.EventArgs.Status + "."));
                        return;
                    }

                    observer.OnCompleted();
                });

                try
                {
                    // Passing the observer makes Get asynchronous; results arrive through
                    // ObjectReady and Completed.
                    searcher.Get(operatingSystemInfoWatcher);
                }
                catch(Exception ex)
                {
                    observer.OnError(ex);
                }

                // Disposing only detaches the event handlers; the query itself is not cancelled.
                return new CompositeDisposable(objectStream, completedStream);
            });
        }
    }
}
