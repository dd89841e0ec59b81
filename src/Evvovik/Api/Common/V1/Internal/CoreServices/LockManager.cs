using System;
using System.Collections.Generic;
using VelnoLin.Services.LockingService.Contracts.Client;
using Evvovik.Api.Common.V1.CoreServices;
using ILockManager = Evvovik.Api.Common.V1.CoreServices.ILockManager;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// Forwards host lock-loss events to add-on callbacks, one call per deprived lock.
    /// </summary>
    internal class LockManager : ILockManager
    {
        private readonly List<DisposableRegistration> _registrations = new List<DisposableRegistration>();

        public LockManager(VelnoLin.Services.LockingService.Contracts.Client.ILockManager fenterixLockManager)
        {
            // The handler is never removed, so the host manager keeps this instance alive as long
            // as the manager lives.
            fenterixLockManager.HandleLockingOut += FenterixLockManagerOnHandleLockingOut;
        }

        private void FenterixLockManagerOnHandleLockingOut(IEnumerable<DeprivedLockInfo> deprivedlocks)
        {
            foreach (var lockInfo in deprivedlocks)
            {
                FenterixLockManagerOnHandleLockingOutOld(lockInfo.Resource, lockInfo.ClientFriendlyName);
            }
        }

        private void FenterixLockManagerOnHandleLockingOutOld(Guid resource, string clientFriendlyName)
        {
            // Callbacks run under the list lock, so a callback that disposes its own registration
            // on another thread waits, while one on the same thread removes it from the list; the
            // loop walks a copy, so the removal does not disturb it.
            lock (_registrations)
            {
                var info = new DeprivedLocksInfo(resource, clientFriendlyName);
                foreach (var registration in _registrations.ToArray())
                {
                    registration.Invoke(info);
                }
            }
        }

        public IDisposable RegisterLocksDeprivedCallback(Action<IDeprivedLocksInfo> callback)
        {
            var registration = new DisposableRegistration(this, callback);

            lock (_registrations)
            {
                _registrations.Add(registration);
            }

            return registration;
        }

        private void RemoveRegistration(DisposableRegistration registration)
        {
            lock (_registrations)
            {
                _registrations.Remove(registration);
            }
        }

        /// <summary>
        /// Wraps a callback into a disposable object that un-registers the callback once it is disposed.
        /// </summary>
        private class DisposableRegistration : IDisposable
        {
            private Action<IDeprivedLocksInfo> _callback;
            private LockManager _parent;

            public DisposableRegistration(LockManager parent, Action<IDeprivedLocksInfo> callback)
            {
                _parent = parent;
                _callback = callback;
            }

            public void Invoke(IDeprivedLocksInfo info)
            {
                _callback?.Invoke(info);
            }

            public void Dispose()
            {
                _parent.RemoveRegistration(this);
                _parent = null;
                _callback = null;
            }
        }
    }
}
