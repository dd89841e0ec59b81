using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.EventBridge;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Client
{
    /// <summary>
    /// The client's lock manager: registers this process at the lock service, forwards lock
    /// requests there and keeps the locks it was granted (its local locks). Faults of the service
    /// (a refused acquisition, an unknown client id) reach the caller as they are.
    /// </summary>
    public sealed class LockManager : ILockManager, IDisposable
    {
        /// <summary>
        /// The separator of the parts of a registered name, as LockerDefinitions parses it.
        /// </summary>
        private const string NamePatternSeparator = "::=";

        private readonly ILockService _lockService;
        private readonly ILogger _logger;
        private readonly INotificationReceivingManager _notificationReceivingManager;
        private readonly object _sync = new object();
        private readonly List<LockInfo> _localLocks = new List<LockInfo>();

        /// <summary>
        /// Lock notification subscriptions by patient (Guid.Empty for all patients).
        /// </summary>
        private readonly Dictionary<Guid, IDisposable> _subscriptions = new Dictionary<Guid, IDisposable>();

        private string _clientId;
        private bool _isRegistered;

        public LockManager(ILockService lockService, ILoggerService loggerService, INotificationManager notificationManager, INotificationReceivingManager notificationReceivingManager)
        {
            _lockService = lockService ?? throw new ArgumentNullException(nameof(lockService));
            _logger = loggerService?.GetLogger(GetType());
            _notificationReceivingManager = notificationReceivingManager;
            notificationManager?.RegisterNotificationType(typeof(LockNotification));
        }

        public event EventHandler<EventArgs> LocalLocksChanged;

        public event EventHandler<EventArgs> IsRegisteredChanged;

        public string Name { get; private set; } = string.Empty;

        public bool IsRunning { get; private set; }

        public bool IsFaulted { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The server connection is up and the last call reached the service.
        /// </summary>
        public bool IsServiceRunning => _isServerConnected && !IsServiceFaulted && !IsServiceDisposed;

        public bool IsServiceFaulted { get; private set; }

        public bool IsServiceDisposed { get; private set; }

        public bool IsRegistered => _isRegistered;

        private bool _isServerConnected = true;

        public void Initialize(string name)
        {
            ThrowIfDisposed();
            Name = Environment.MachineName + NamePatternSeparator + Process.GetCurrentProcess().ProcessName + NamePatternSeparator + name;
            _clientId = Guid.NewGuid().ToString("D");
            IsRunning = true;
            Register();
        }

        public void HandleServerConnectionStateChanged(bool isConnected)
        {
            _isServerConnected = isConnected;
            if (!isConnected)
            {
                SetRegistered(false);
                return;
            }

            if (IsRunning && !IsDisposed)
            {
                IsServiceFaulted = false;
                Register();
                if (_isRegistered)
                {
                    UpdateHeldLocks();
                }
            }
        }

        public void AcquireLock(LockRequest lockRequest)
        {
            AcquireLocks(new[] { lockRequest });
        }

        public void AcquireLocks(IEnumerable<LockRequest> lockRequests)
        {
            ThrowIfNotRunning();
            var requests = lockRequests.ToArray();
            CallService(() => _lockService.AcquireLocks(_clientId, requests));
            lock (_sync)
            {
                foreach (var request in requests.Where(request => _localLocks.All(lockInfo => lockInfo.Id != request.Id)))
                {
                    _localLocks.Add(new LockInfo(request, Name));
                }
            }

            OnLocalLocksChanged();
        }

        public void ReleaseLock(LockRequest lockRequest)
        {
            ReleaseLocks(new[] { lockRequest });
        }

        public void ReleaseLocks(IEnumerable<LockRequest> lockRequests)
        {
            ThrowIfNotRunning();
            var requests = lockRequests.ToArray();
            CallService(() => _lockService.ReleaseLocks(_clientId, requests));
            lock (_sync)
            {
                _localLocks.RemoveAll(lockInfo => requests.Any(request => request.Id == lockInfo.Id));
            }

            OnLocalLocksChanged();
        }

        public IEnumerable<LockInfo> TryGetHeldLocks(LockOwnerScope lockOwnerScope, IEnumerable<Guid> instanceIds)
        {
            var instanceIdList = instanceIds?.ToList();
            List<LockInfo> localLocks;
            lock (_sync)
            {
                localLocks = _localLocks.ToList();
            }

            IEnumerable<LockInfo> locks = localLocks;
            if (lockOwnerScope.HasFlag(LockOwnerScope.Others))
            {
                try
                {
                    locks = CallService(() => _lockService.GetLocks(instanceIdList?.ToArray()));
                }
                catch (CommunicationException exception)
                {
                    // Only the local locks are known without the service.
                    _logger?.Warn("The held locks could not be read from the lock service.", exception);
                }
            }

            return locks
                .Where(lockInfo => instanceIdList == null || instanceIdList.Contains(lockInfo.InstanceId))
                .Where(lockInfo => localLocks.Any(localLock => localLock.Id == lockInfo.Id)
                    ? lockOwnerScope.HasFlag(LockOwnerScope.Mine)
                    : lockOwnerScope.HasFlag(LockOwnerScope.Others))
                .ToList();
        }

        public Task UpdateHeldLocksAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() => UpdateHeldLocks(), cancellationToken);
        }

        public void SubscribeToLockNotifications(Guid? patientGuid)
        {
            SubscribeToLockNotificationsAsync(patientGuid, CancellationToken.None).GetAwaiter().GetResult();
        }

        public async Task SubscribeToLockNotificationsAsync(Guid? patientGuid, CancellationToken cancellationToken)
        {
            var key = patientGuid ?? Guid.Empty;
            lock (_sync)
            {
                if (_notificationReceivingManager == null || _subscriptions.ContainsKey(key))
                {
                    return;
                }

                _subscriptions[key] = null;
            }

            var subscription = await _notificationReceivingManager
                .SubscribeAsync(new CrudNotificationSubscriptionRequest<LockNotification>(OnLockNotification, patientGuid), cancellationToken)
                .ConfigureAwait(false);
            lock (_sync)
            {
                _subscriptions[key] = subscription;
            }
        }

        public void UnsubscribeFromLockNotifications(Guid? patientGuid)
        {
            IDisposable subscription;
            lock (_sync)
            {
                var key = patientGuid ?? Guid.Empty;
                if (!_subscriptions.TryGetValue(key, out subscription))
                {
                    return;
                }

                _subscriptions.Remove(key);
            }

            subscription?.Dispose();
        }

        public Task UnsubscribeFromLockNotificationsAsync(Guid? patientGuid, CancellationToken cancellationToken)
        {
            return Task.Run(() => UnsubscribeFromLockNotifications(patientGuid), cancellationToken);
        }

        /// <summary>
        /// Deregisters the client, which releases its locks at the service, and ends the subscriptions.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            List<IDisposable> subscriptions;
            lock (_sync)
            {
                subscriptions = _subscriptions.Values.Where(subscription => subscription != null).ToList();
                _subscriptions.Clear();
                _localLocks.Clear();
            }

            subscriptions.ForEach(subscription => subscription.Dispose());
            if (_isRegistered)
            {
                try
                {
                    _lockService.Deregister(_clientId);
                }
                catch (Exception exception)
                {
                    _logger?.Warn("Deregistering the lock client failed.", exception);
                }
            }

            IsRunning = false;
            IsDisposed = true;
            SetRegistered(false);
        }

        private void Register()
        {
            try
            {
                CallService(() => _lockService.Register(_clientId, Name));
                SetRegistered(true);
            }
            catch (CommunicationException exception)
            {
                _logger?.Warn($"Registering the lock client '{Name}' failed.", exception);
                SetRegistered(false);
            }
            catch (Exception exception)
            {
                _logger?.Error($"Registering the lock client '{Name}' failed.", exception);
                IsFaulted = true;
                SetRegistered(false);
            }
        }

        /// <summary>
        /// Keeps those local locks that the service still holds for this client.
        /// </summary>
        private void UpdateHeldLocks()
        {
            Guid[] instanceIds;
            lock (_sync)
            {
                if (!_localLocks.Any())
                {
                    return;
                }

                instanceIds = _localLocks.Select(lockInfo => lockInfo.InstanceId).Distinct().ToArray();
            }

            var held = CallService(() => _lockService.GetLocks(instanceIds));
            int removed;
            lock (_sync)
            {
                removed = _localLocks.RemoveAll(lockInfo => held.All(heldLock => heldLock.Id != lockInfo.Id || heldLock.Owner != Name));
            }

            if (removed > 0)
            {
                OnLocalLocksChanged();
            }
        }

        private void OnLockNotification(object sender, NotificationEventArgs<LockNotification, CrudCategory> args)
        {
            if (args.Category == CrudCategory.Delete)
            {
                lock (_sync)
                {
                    _localLocks.RemoveAll(lockInfo => lockInfo.Id == args.NotificationDto.LockInfo.Id && args.NotificationDto.LockInfo.Owner == Name);
                }
            }

            OnLocalLocksChanged();
        }

        private void CallService(Action call)
        {
            CallService(() =>
            {
                call();
                return true;
            });
        }

        private T CallService<T>(Func<T> call)
        {
            try
            {
                var result = call();
                IsServiceFaulted = false;
                return result;
            }
            catch (FaultException<ClientIdInvalidFault>)
            {
                // The service no longer knows this client (deregistered or restarted).
                SetRegistered(false);
                throw;
            }
            catch (FaultException)
            {
                // The service answered.
                throw;
            }
            catch (CommunicationException)
            {
                IsServiceFaulted = true;
                throw;
            }
            catch (ObjectDisposedException)
            {
                IsServiceDisposed = true;
                throw;
            }
        }

        private void SetRegistered(bool isRegistered)
        {
            if (_isRegistered == isRegistered)
            {
                return;
            }

            _isRegistered = isRegistered;
            IsRegisteredChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnLocalLocksChanged()
        {
            LocalLocksChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(LockManager));
            }
        }

        private void ThrowIfNotRunning()
        {
            ThrowIfDisposed();
            if (!IsRunning)
            {
                throw new InvalidOperationException("The lock manager is not initialized.");
            }
        }
    }
}
