using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.ReadWriteLockService
{
    /// <summary>
    /// The server's read-write lock service: the registered clients and the locks they hold, kept in
    /// memory for the life of the server. Every taken or released lock is published as a
    /// <see cref="LockNotification"/> for its patient.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
    public class LockService : ILockService
    {
        private readonly ILogger _logger;
        private readonly INotificationSendingManager _notificationSendingManager;

        /// <summary>
        /// Client id to registered name; also the monitor object of every operation.
        /// </summary>
        private readonly Dictionary<string, string> _clients = new Dictionary<string, string>();

        /// <summary>
        /// Held locks, each with the id of its client.
        /// </summary>
        private readonly List<KeyValuePair<string, LockInfo>> _locks = new List<KeyValuePair<string, LockInfo>>();

        public LockService(ILoggerService loggerService, INotificationSendingManager notificationSendingManager)
        {
            _logger = loggerService?.GetLogger(GetType());
            _notificationSendingManager = notificationSendingManager;
        }

        public void Register(string clientId, string clientName)
        {
            lock (_clients)
            {
                // Registering again (after a lost connection) keeps the client's locks.
                _clients[clientId] = clientName;
            }

            _logger?.Info($"Lock client '{clientName}' registered with id '{clientId}'.");
        }

        public void Deregister(string clientId)
        {
            List<LockInfo> released;
            lock (_clients)
            {
                _clients.Remove(clientId);
                released = _locks.Where(entry => entry.Key == clientId).Select(entry => entry.Value).ToList();
                _locks.RemoveAll(entry => entry.Key == clientId);
            }

            _logger?.Info($"Lock client '{clientId}' deregistered, {released.Count} lock(s) released.");
            Publish(released, CrudCategory.Delete);
        }

        public void AcquireLocks(string clientId, LockRequest[] lockRequests)
        {
            var acquired = new List<LockInfo>();
            lock (_clients)
            {
                var owner = GetRegisteredName(clientId);
                var blocking = lockRequests
                    .SelectMany(request => _locks.Where(entry => entry.Key != clientId && entry.Value.InstanceId == request.InstanceId && Conflicts(entry.Value.Level, request.Level)))
                    .Select(entry => entry.Value)
                    .Distinct()
                    .ToArray();

                // All or nothing: one blocked request refuses the whole call.
                if (blocking.Any())
                {
                    throw new FaultException<LockFault>(new LockFault(blocking), "The locks are held by another client.");
                }

                foreach (var request in lockRequests.Where(request => !_locks.Any(entry => entry.Key == clientId && entry.Value.Id == request.Id)))
                {
                    var lockInfo = new LockInfo(request, owner);
                    _locks.Add(new KeyValuePair<string, LockInfo>(clientId, lockInfo));
                    acquired.Add(lockInfo);
                }
            }

            Publish(acquired, CrudCategory.Create);
        }

        public void ReleaseLocks(string clientId, LockRequest[] lockRequests)
        {
            var released = new List<LockInfo>();
            lock (_clients)
            {
                GetRegisteredName(clientId);
                foreach (var request in lockRequests)
                {
                    var index = _locks.FindIndex(entry => entry.Key == clientId && entry.Value.Id == request.Id);
                    if (index >= 0)
                    {
                        released.Add(_locks[index].Value);
                        _locks.RemoveAt(index);
                    }
                }
            }

            Publish(released, CrudCategory.Delete);
        }

        public LockInfo[] GetLocks(Guid[] instanceIds)
        {
            lock (_clients)
            {
                return _locks
                    .Select(entry => entry.Value)
                    .Where(lockInfo => instanceIds == null || instanceIds.Length == 0 || instanceIds.Contains(lockInfo.InstanceId))
                    .ToArray();
            }
        }

        /// <summary>
        /// Whether another client's held lock blocks a request: Exclusive blocks and is blocked by
        /// every level, Write blocks Write, Read only Exclusive.
        /// </summary>
        public static bool Conflicts(LockLevel heldLevel, LockLevel requestedLevel)
        {
            return heldLevel == LockLevel.Exclusive || requestedLevel == LockLevel.Exclusive ||
                   (heldLevel == LockLevel.Write && requestedLevel == LockLevel.Write);
        }

        private string GetRegisteredName(string clientId)
        {
            if (clientId == null || !_clients.TryGetValue(clientId, out var name))
            {
                throw new FaultException<ClientIdInvalidFault>(new ClientIdInvalidFault(clientId), $"The lock client id '{clientId}' is not registered.");
            }

            return name;
        }

        private void Publish(IEnumerable<LockInfo> lockInfos, CrudCategory category)
        {
            if (_notificationSendingManager == null)
            {
                return;
            }

            foreach (var lockInfo in lockInfos)
            {
                _notificationSendingManager
                    .PublishNotificationAsync(new PublishCrudNotificationRequest(new LockNotification(lockInfo), category, lockInfo.PatientGuid))
                    .ContinueWith(task => _logger?.Warn("Publishing a lock notification failed.", task.Exception), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
            }
        }
    }
}
