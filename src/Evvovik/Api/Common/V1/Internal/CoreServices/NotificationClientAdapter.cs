using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// Wraps the host notification client, relays its connection events, and tracks registrations
    /// so Dispose can release them all.
    /// </summary>
    internal class NotificationClientAdapter : INotificationClient
    {
        private readonly VelnoLin.Api.NotificationService.V1.INotificationClient _inner;
        private bool _isDisposed = false;

        public event Action CommunicationEstablished;
        public event Action CommunicationLost;

        public NotificationClientAdapter(VelnoLin.Api.NotificationService.V1.INotificationClient inner)
        {
            _inner = inner;
            _inner.CommunicationEstablished += InnerOnCommunicationEstablished;
            _inner.CommunicationLost += InnerOnCommunicationLost;
        }

        public Guid ClientGuid
        {
            get { return _inner.ClientGuid; }
        }

        private readonly List<NotificationDisposableAdapter> _registrations = new List<NotificationDisposableAdapter>();

        public IDisposable RegisterFor<T>(Action<T> callback)
        {
            var disposable = _inner.RegisterFor(callback);
            var adapter = new NotificationDisposableAdapter(this, disposable);
            lock (_registrations)
            {
                _registrations.Add(adapter);
            }
            return adapter;
        }

        public void Inform(object notification)
        {
            _inner.Inform(notification);
        }

        public void Dispose()
        {
            // The flag is checked under a lock, so only one of several concurrent Dispose calls
            // proceeds and the others throw.
            lock (this)
            {
                if (_isDisposed) { throw new Exception("NotificationClient is already disposed."); }
                _isDisposed = true;
            }

            _inner.CommunicationEstablished -= InnerOnCommunicationEstablished;
            _inner.CommunicationLost -= InnerOnCommunicationLost;

            List<NotificationDisposableAdapter> registrations;
            lock (_registrations)
            {
                // A copy is iterated because each registration removes itself from the list when
                // disposed.
                registrations = _registrations.ToList();
            }

            foreach (var registration in registrations)
            {
                registration.Dispose();
            }
        }

        private void InnerOnCommunicationEstablished()
        {
            // The events are read twice, so an unsubscribe between the check and the invoke could
            // hit null.
            if (CommunicationEstablished != null)
            {
                CommunicationEstablished.Invoke();
            }
        }

        private void InnerOnCommunicationLost()
        {
            if (CommunicationLost != null)
            {
                CommunicationLost.Invoke();
            }
        }

        private class NotificationDisposableAdapter : IDisposable
        {
            private readonly NotificationClientAdapter _parent;
            private readonly IDisposable _inner;

            public NotificationDisposableAdapter(NotificationClientAdapter parent, IDisposable inner)
            {
                _parent = parent;
                _inner = inner;
            }

            public void Dispose()
            {
                lock (_parent._registrations)
                {
                    var removed = _parent._registrations.Remove(this);
                    // A registration disposed twice throws rather than disposing the inner
                    // registration again.
                    if (!removed) { throw new Exception("Notification registration has already been removed."); }

                    _inner.Dispose();
                }
            }
        }
    }
}
