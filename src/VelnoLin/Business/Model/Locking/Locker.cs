#region Using directives
using VelnoLin.Infrastructure.Core.Assertions;

using VelnoLin.Business.Model.Contracts.Locking;

using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

using VelnoLin.Tools.Extensions.Logging.Contracts;

using VelnoLin.Tools.Weak;

using VelnoLin.Business.Model.Contracts.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using ILockManager = VelnoLin.Services.ReadWriteLockService.Contracts.ILockManager;
using ILockService = VelnoLin.Services.ReadWriteLockService.Contracts.ILockService;
using HiddenLockRequest = VelnoLin.Services.ReadWriteLockService.Contracts.LockRequest;
using HiddenLockLevel = VelnoLin.Services.ReadWriteLockService.Contracts.LockLevel;
using LockFault = VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions.LockFault;
using ILockInfo2 = VelnoLin.Business.Model.Contracts.Locking.ILockInfo;
using ClientIdInvalidFault = VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions.ClientIdInvalidFault;

#endregion

namespace VelnoLin.Business.Model.Locking
{
    using Resources = VelnoLin.Business.Model.Properties.Resources;

    /// <summary>
    /// Represents a concrete client class which is capable of storing and retrieving locks
    /// to and from the lock manager.
    /// </summary>
    public sealed class Locker :
        ILocker,
        IDisposable
    {
        private readonly ILockManager _lockManager;

        private readonly ILockService _lockService;

        private readonly ILogger _logger;

        private readonly IFenterixEventAggregator _eventAggregator;

        private IFenterixSubscriptionToken _connectionStateChangedEventSubscription;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Locker"/> class.
        /// </summary>
        /// <param name="lockManager">
        /// The lock manager the created instance shall forward its get and release additions requests to.
        /// </param>
        /// <param name="lockService">The lock service to be used.</param>
        /// <param name="loggerService">The logger service to be used to create a logger for this instance.</param>
        /// <param name="eventAggregator">The event aggregator to be used to get the connection status channel.</param>
        public Locker(ILockManager lockManager, ILockService lockService, ILoggerService loggerService, IFenterixEventAggregator eventAggregator)
        {
            Assertion.NotNull(lockManager, () => lockManager);

            _lockManager = lockManager;

            _lockService = lockService;

            _logger = loggerService?.GetLogger(GetType());

            _eventAggregator = eventAggregator;

            // A weak handler is used so the lock manager's events do not keep this locker alive.
            // The handler methods publish through the event aggregator when there is one.
            WeakEventHandler<Locker, EventArgs>.Create
            (
                new EventHandler<EventArgs>(OnLocalLocksChanged),
                x => _lockManager.LocalLocksChanged += x,
                x => _lockManager.LocalLocksChanged -= x                
            );
            
            WeakEventHandler<Locker, EventArgs>.Create
            (
                new EventHandler<EventArgs>(OnIsRegisteredChanged),
                x => _lockManager.IsRegisteredChanged += x,
                x => _lockManager.IsRegisteredChanged -= x
            );

            // Both retry settings are read-only and set only here, so every instance uses the
            // shared defaults.
            NumberOfLockAcquisitionTries = LockerDefinitions.DefaultNumberOfLockAcquisitionTries;

            MillisecondsToWaitBeforeRetry = LockerDefinitions.DefaultMillisecondsToWaitBeforeRetry;

            // Subscribing comes last, so the events are handled only after the retry settings are
            // set.
            SubscribeToConnectionStateEvents();
        }

        private void SubscribeToConnectionStateEvents()
        {
            // Without an aggregator the locker still works but never learns about connection
            // changes. Dispose then has nothing to unsubscribe.
            if (_eventAggregator == null)
            {
                _logger?.Warn("eventAggregator not instanciated");
                return;
            }

            _connectionStateChangedEventSubscription =
                _eventAggregator.GetEvent<ConnectionStateChangedEvent>().Subscribe(OnConnectionStateChangedEvent, FenterixThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Eventhandler for ConnectionStateChanged events.
        /// </summary>
        public void OnConnectionStateChangedEvent(ConnectionStateChangedEventArgument eventArgs)
        {
            // Only S4 connection changes are forwarded. Any state other than Connected, not just a
            // lost connection, is passed on as disconnected.
            if (eventArgs.ConnectionType != ConnectionType.S4Server)
            {
                return;
            }

            _logger?.Debug("S4 connection state changed to " + eventArgs.ConnectionState);

            _lockManager.HandleServerConnectionStateChanged(eventArgs.ConnectionState == ConnectionState.Connected);
        }

        #endregion

        #region Public methods and operators
        /// <summary>
        /// Deletes the existence of the specified lock client from the lock service.
        /// </summary>
        /// <param name="clientId">The client identifier of the lock client to be deleted.</param>
        public void DeregisterClient(string clientId)
        {
            _logger?.Debug("Client " + clientId + " is deregistered. ");

            _lockService.Deregister(clientId);
        }
        
        /// <summary>
        /// Gets the value indicating whether the locker is running.
        /// </summary>
        /// <value><c>true</c> if the locker is running.</value>
        public bool IsRunning => _lockManager.IsRunning;

        /// <summary>
        /// Gets the value indicating whether the locker is faulted.
        /// </summary>
        /// <value><c>true</c> if the locker is faulted or disposed.</value>
        public bool IsFaulted
        {
            get
            {
                // A disposed lock manager counts as faulted, so a disposed locker never reports
                // itself as usable.
                if (_lockManager.IsFaulted)
                {
                    return true;
                }

                return _lockManager.IsDisposed;
            }
        }

        /// <summary>
        /// Gets the value indicating whether the lock service to interact with is running.
        /// </summary>
        /// <value><c>true</c> if the lock service is running.</value>
        public bool IsServiceRunning => _lockManager.IsServiceRunning;

        /// <summary>
        /// Gets the value indicating whether the lock service to interact with is faulted.
        /// </summary>
        /// <value><c>true</c> if the lock service is faulted.</value>
        public bool IsServiceFaulted
        {
            get
            {
                if (_lockManager.IsServiceFaulted)
                {
                    return true;
                }

                return _lockManager.IsServiceDisposed;
            }
        }

        /// <summary>
        /// Gets the value indicating whether the client is registered at the lock service.
        /// </summary>
        /// <value><c>true</c> if a registered lock client exists at the lock service; otherwise, <c>false</c>.</value>
        public bool IsRegistered => _lockManager.IsRegistered;

        /// <summary>
        /// Gets the value indicating whether the lock manager is disposed.
        /// </summary>
        /// <value><c>true</c> if the lock manager is disposed.</value>
        public bool IsDisposed => _lockManager.IsDisposed;

        #region ILocker implementation

        /// <summary>
        /// Gets the number of lock acquisition tries to be used if a <code>LockException</code> was thrown when
        /// lock acquisition has been requested.
        /// </summary>
        /// <value>The number of lock acquisition tries.</value>
        public int NumberOfLockAcquisitionTries { get; }

        /// <summary>
        /// Gets the number of milliseconds the client waits before trying to request the locks again after a
        /// lock acquisition has failed.
        /// </summary>
        /// <value>The number of milliseconds the client waits before retrying.</value>
        public int MillisecondsToWaitBeforeRetry { get; }

        /// <summary>
        /// Gets the name of the lock client to be used to identify the lock client at the lock service.
        /// </summary>
        /// <value>The name of the lock client.</value>
        public string Name => _lockManager.Name;

        /// <summary>
        /// Determines whether the specified <paramref name="locker"/> is valid.
        /// </summary>
        /// <param name="locker">The locker to validate.</param>
        /// <returns>
        /// A value represented by <see cref="LockerValidationState"/> indicating the result of the validation.
        /// </returns>
        public static LockerValidationState ValidateLocker(ILocker locker)
        {
            // The checks run in a fixed order and the first match wins. A locker that is itself
            // faulted or stopped is reported as Faulted even when the service is also down.
            // Registration is checked last and yields ServiceUnavailable.
            if (locker == null)
            {
                return LockerValidationState.NoLocker;
            }

            if (locker.IsFaulted)
            {
                return LockerValidationState.FailedManager;
            }

            // A locker that is not running is reported the same way as a faulted one.
            if (!locker.IsRunning)
            {
                return LockerValidationState.FailedManager;
            }

            if (locker.IsServiceFaulted)
            {
                return LockerValidationState.FailedService;
            }

            // A service that is not running is reported the same way as a faulted service.
            if (!locker.IsServiceRunning)
            {
                return LockerValidationState.FailedService;
            }

            if (!locker.IsRegistered)
            {
                return LockerValidationState.NotRegistered;
            }

            return LockerValidationState.NoError;
        }

        /// <summary>
        /// Gets all held locks filtered by the specified instance identifiers (guids) and scope of the lock owner.
        /// </summary>
        /// <param name="guids">
        /// The instance identifiers for which the lock informations are requested;
        /// <see langword="null" /> to ignore this filter parameter.
        /// </param>
        /// <param name="lockOwnerScope">
        /// Determines the scope of the lock owner indicating which held locks shall be retrieved
        /// ( <see cref="LockOwnerScope.Mine"/> or <see cref="LockOwnerScope.Others"/>);
        /// <see cref="LockOwnerScope.All" /> to ignore this filter parameter.
        /// </param>
        /// <returns>A list containing information about locks.</returns>
        public IList<ILockInfo2> GetHeldLocks(IEnumerable<Guid> guids, LockOwnerScope lockOwnerScope)
        {
            // The result is copied into a list, so later changes in the lock manager do not affect
            // it.
            return _lockManager
                .TryGetHeldLocks(lockOwnerScope.ToHiddenLockOwnerScope(), guids)
                .ToLockInfoEnumerable()
                .ToList();
        }

        /// <summary>
        /// Gets all held locks filtered by the scope of the lock owner.
        /// </summary>
        /// <param name="lockOwnerScope">
        /// Determines the scope of the lock owner indicating which held locks shall be retrieved
        /// ( <see cref="LockOwnerScope.Mine"/> or <see cref="LockOwnerScope.Others"/>);
        /// <see cref="LockOwnerScope.All" /> to ignore this filter parameter.
        /// </param>
        /// <returns>A list containing information about locks.</returns>
        public IList<ILockInfo2> GetHeldLocks(LockOwnerScope lockOwnerScope)
        {
            // A null guid filter means all instances are included.
            return GetHeldLocks(null, lockOwnerScope);
        }

        /// <summary>
        /// Gets all currently held locks filtered by instance identifiers (guids).
        /// </summary>
        /// <param name="guids">
        /// The instance identifiers for which the lock informations are requested;
        /// <see langword="null" /> to ignore this filter parameter.
        /// </param>
        /// <returns>A list containing information about locks.</returns>
        public IList<ILockInfo2> GetHeldLocks(IEnumerable<Guid> guids)
        {
            return GetHeldLocks(guids, LockOwnerScope.All);
        }

        /// <summary>
        /// Performs a lock acquisition for the specified lock requests.
        /// </summary>
        /// <param name="lockRequests">
        /// The lock requests containing the guid and the level for which a lock shall be acquired.
        /// </param>
        /// <exception cref="LockException">
        /// Some of the specified locks are already held by another lock client at a higher lock level
        /// and can not be acquired at the requested lock level.
        /// </exception>
        /// <exception cref="LockClientIdInvalidException">
        /// The id of the currently used lock client is invalid.
        /// </exception>
        public void AcquireLocks(IEnumerable<LockRequest> lockRequests)
        {
            // If no lock requests are passed, simply return quietly.
            if (lockRequests == null)
            {
                return;
            }

            // The requests are converted to a list once, so the same materialized list is used for
            // every retry and for the failure text built later.
            var hiddenLockRequests = lockRequests.Select(request => request.ToHiddenLockRequest()).ToList();

            try
            {
                AcquireLocksWithRetry(hiddenLockRequests);
            }
            catch (FaultException<LockFault> lockFaultException)
            {
                // The fault detail is turned into blocking-lock info before the LockException is
                // built, so callers see which owners and levels blocked the request.
                var blockingList = CreateBlockingLockInfoList(lockFaultException.Detail).ToList();

                // The locker's own validation state travels with the exception, so callers can
                // tell a real conflict from a faulted or unregistered locker.
                var lockException = new LockException(Resources.DEFAULT_LOCK_EXCEPTION_MESSAGE, blockingList, ValidateLocker(this));

                // The failure is logged at info level, together with the original fault, before
                // the translated exception is thrown. The original fault is not attached to the
                // thrown exception.
                _logger?.Info(Resources.DEFAULT_LOCK_WARNING_TEXT + Environment.NewLine + CreateLockingFailedInformation(hiddenLockRequests, blockingList), lockFaultException);
                
                throw lockException;
            }
            catch (FaultException<ClientIdInvalidFault> clientIdInvalidFaultException)
            {
                // The client-id fault is translated without retrying, because resending with the
                // same id cannot succeed.
                throw new LockClientIdInvalidException(
                    string.Format(Resources.INVALID_CLIENT_ID, clientIdInvalidFaultException.Detail.InvalidClientId));
            }
        }

        /// <summary>
        /// Performs a lock acquisition for the specified object with the specified instance id
        /// with a lock at the given lock level.
        /// </summary>
        /// <param name="lockRequest">
        /// The lock request containing the guid and the level for which a write lock shall be acquired.
        /// </param>
        /// <exception cref="LockException">
        /// The specified lock is already held by another lock client at a higher lock level
        /// and can not be acquired at the specified lock level.
        /// </exception>
        /// <exception cref="LockClientIdInvalidException">
        /// The id of the currently used lock client is invalid.
        /// </exception>
        public void AcquireLock(LockRequest lockRequest)
        {
            if (lockRequest == null)
            {
                return;
            }

            var hiddenLockRequest = lockRequest.ToHiddenLockRequest();

            try
            {
                AcquireLockWithRetry(hiddenLockRequest);
            }
            catch (FaultException<LockFault> lockFaultException)
            {
                var blockingList = CreateBlockingLockInfoList(lockFaultException.Detail).ToList();

                var lockException = new LockException(Resources.DEFAULT_LOCK_EXCEPTION_MESSAGE, blockingList, ValidateLocker(this));
                
                // A single request is wrapped in a list so it can share the failure text built for
                // multiple requests.
                _logger?.Info(Resources.DEFAULT_LOCK_WARNING_TEXT + Environment.NewLine + CreateLockingFailedInformation(new List<HiddenLockRequest> { hiddenLockRequest }, blockingList), lockFaultException);
                
                throw lockException;
            }
            catch (FaultException<ClientIdInvalidFault> clientIdInvalidFaultException)
            {
                throw new LockClientIdInvalidException(
                    string.Format(Resources.INVALID_CLIENT_ID, clientIdInvalidFaultException.Detail.InvalidClientId));
            }
        }

        /// <summary>
        /// Releases the locks specified by the specified lock requests, previously acquired from the lock service.
        /// </summary>
        /// <param name="lockRequests">
        /// The lock requests containing the guid belonging to the locks to be released.
        /// </param>
        /// <exception cref="LockClientIdInvalidException">
        /// The id of the currently used lock client is invalid.
        /// </exception>
        public void ReleaseLocks(IEnumerable<LockRequest> lockRequests)
        {
            if (lockRequests == null)
            {
                return;
            }

            try
            {
                // Requests with an empty instance id are dropped before anything is sent. If
                // nothing remains, the lock manager is not called at all.
                var hiddenLockRequests = lockRequests
                    .Where(request => request.InstanceId != Guid.Empty)
                    .Select(request => request.ToHiddenLockRequest())
                    .ToList();

                if (hiddenLockRequests.Any())
                {
                    // Call the lock manager
                    _lockManager.ReleaseLocks(hiddenLockRequests);
                }
            }
            catch (FaultException<ClientIdInvalidFault> clientIdInvalidFaultException)
            {
                throw new LockClientIdInvalidException(string.Format(Resources.INVALID_CLIENT_ID,
                    clientIdInvalidFaultException.Detail.InvalidClientId));
            }
        }

        /// <summary>
        /// Releases the lock specified by the specified lock request, previously acquired from the lock service.
        /// </summary>
        /// <param name="lockRequest">
        /// The lock request containing the guid belonging to the lock to be released.
        /// </param>
        /// <exception cref="LockClientIdInvalidException">
        /// The id of the currently used lock client is invalid.
        /// </exception>
        public void ReleaseLock(LockRequest lockRequest)
        {
            if (lockRequest == null)
            {
                return;
            }

            // An empty instance id is treated like a missing request and ignored silently.
            if (lockRequest.InstanceId == Guid.Empty)
            {
                return;
            }

            try
            {
                var hiddenLockRequest = lockRequest.ToHiddenLockRequest();

                // Call the lock manager
                _lockManager.ReleaseLock(hiddenLockRequest);
            }
            catch (FaultException<ClientIdInvalidFault> clientIdInvalidFaultException)
            {
                throw new LockClientIdInvalidException(string.Format(Resources.INVALID_CLIENT_ID,
                    clientIdInvalidFaultException.Detail.InvalidClientId));
            }
        }

        /// <summary>
        /// Initializes this instance by creating a client id based on the client name and initializing
        /// the lock service by passing this id to the lock service.
        /// </summary>
        /// <param name="name">The name of the client.</param>
        public void Initialize(string name)
        {
            _lockManager.Initialize(name);
        }


        /// <summary>
        /// Determines whether the specified <paramref name="mediumGuid"/> is write locked
        /// </summary>
        /// <param name="mediumGuid">The guid to check.</param>
        /// <returns>A value determining whether the <paramref name="mediumGuid"/> is write locked or not</returns>
        public (bool isWriteLocked, ILockInfo lockInfo) IsMediumWriteLocked(Guid mediumGuid)
        {
            // Only the locks of this lock client are searched. A write lock held by another client on
            // this guid gives false here.
            var lockInfo = GetHeldLocks(new[] { mediumGuid }, LockOwnerScope.Mine)
                .FirstOrDefault(info => info.Level == LockLevel.Write);

            return (lockInfo != null, lockInfo);

        }

        /// <summary>
        /// Converts the specified <paramref name="lockInfo"/> to an instance of type <see cref="LockRequest"/>.
        /// </summary>
        /// <param name="lockInfo">The lock info that shall be converted.</param>
        /// <returns>The newly created lock request containing the same information as the specified lock info</returns>
        public LockRequest ToLockRequest(ILockInfo lockInfo)
        {
            return lockInfo.ToLockRequest();
        }

        /// <summary>
        /// Converts the specified <paramref name="lockInfos"/> to an <see cref="IEnumerable{T}"/> instance of type
        /// <see cref="LockRequest"/>.
        /// </summary>
        /// <param name="lockInfos">The lock infos that shall be converted.</param>
        /// <returns>The newly created lock requests containing the same information as the specified lock infos</returns>
        public IEnumerable<LockRequest> ToLockRequestEnumerable(IEnumerable<ILockInfo> lockInfos)
        {
            return lockInfos.ToLockRequestEnumerable();
        }
        
        /// <summary>
        /// Updates the held locks information asynchronously. 
        /// </summary>
        /// <param name="cancellationToken">The cancellation token can be used to cancel the process prior to its finishing.</param>
        public async Task UpdateHeldLocksAsync(CancellationToken cancellationToken)
        {
            await _lockManager.UpdateHeldLocksAsync(cancellationToken).ConfigureAwait(false);
        }

        #region Event methods

        /// <summary>
        /// Method invoked when the local locks have changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        private void OnLocalLocksChanged(object sender, EventArgs args)
        {
            _eventAggregator?.GetEvent<LockInfosChangedEvent>().Publish(new LockInfosChangedEventArgs());
        }

        /// <summary>
        /// Method invoked when the IsRegisted property has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        private void OnIsRegisteredChanged(object sender, EventArgs args)
        {
            // Registration state is republished as a connection event of the LockServer
            // type. This type is different from S4, so the handler above ignores its own published
            // events.
            ConnectionState newState = _lockManager.IsRegistered ? ConnectionState.Connected : ConnectionState.Disconnected;

            _eventAggregator?.GetEvent<ConnectionStateChangedEvent>().Publish(
                new ConnectionStateChangedEventArgument(ConnectionType.LockServer, newState, string.Empty));
        }

        #endregion

        #endregion
        #endregion

        #region Helper methods

        /// <summary>
        /// Creates the blocking lock information list.
        /// </summary>
        /// <param name="lockFault">The lock fault.</param>
        /// <returns>
        /// A list containing information of those locks which caused a failed lock acquisition request.
        /// </returns>
        private static IEnumerable<BlockingLockInfo> CreateBlockingLockInfoList(object lockFault)
        {
            // The detail is expected to be a LockFault. Any other type throws an invalid-cast
            // exception here.
            var blockingLockInfos = ((LockFault)lockFault).BlockingLocks;

            // The result is lazy and is enumerated by the callers' ToList, before the exception is
            // created.
            return blockingLockInfos.Select(
                lockInfo =>
                    new BlockingLockInfo(
                        lockInfo.InstanceId,
                        lockInfo.Owner,
                        lockInfo.Level.ToLockLevel()));
        }

        private static string CreateLockLevelInformationSubtext(IEnumerable<HiddenLockRequest> guidsAndLockLevels, Guid guid)
        {
            // Only the first request with a given instance id is described. A missing request or a
            // null request list gives the wording "An unspecified".
            var request = guidsAndLockLevels.FirstOrDefault(x => x.InstanceId == guid);

            if (request == null)
            {
                return "An unspecified";
            }

            // "An" is chosen for exclusive because the word starts with a vowel. The article is
            // placed before the request's lower-cased text.
            return (request.Level == HiddenLockLevel.Exclusive ? "An" : "A") + " " + request.ToString().ToLower();
        }

        private static string ConditionallyPerformTextReplacement(object textToCheck)
        {
            // Blank or whitespace names are replaced by a resource text so the sentence never
            // shows empty quotes.
            return string.IsNullOrWhiteSpace((string)textToCheck) ? Resources.DEFAULT_INVALID_NAME_REPLACEMENT : (string)textToCheck;
        }

        /// <summary>
        /// Creates the locking failed information.
        /// </summary>
        /// <param name="lockRequests">The lock requests.</param>
        /// <param name="blockingList">The blocking list.</param>
        /// <returns></returns>
        internal static string CreateLockingFailedInformation(IEnumerable<HiddenLockRequest> lockRequests, IEnumerable<BlockingLockInfo> blockingList)
        {
            var lockRequestsList = lockRequests?.ToList();

            var blockingLockInfoList = blockingList?.ToList();

            // Null entries are ignored. If none remain, a fixed sentence is returned in place of
            // the per-instance explanation.
            if (blockingLockInfoList == null || !blockingLockInfoList.Any(lockInfo => lockInfo != null))
            {
                return "The lock acquisition failed for unknown reasons as no blocking lock information is available.";
            }

            // Blockers are grouped per instance id. Each group gets one heading line, followed by
            // one line per blocking holder. For example, two holders on one guid give three lines
            // after the opening sentence.
            return
                blockingLockInfoList
                    .Where(lockInfo => lockInfo != null)
                    .GroupBy(lockInfo => lockInfo.InstanceId)

                    // ReSharper disable once PossibleMultipleEnumeration
                    .Aggregate("The lock acquisition failed because:", (outerText, instanceIdGroup) =>

                              // ReSharper disable once PossibleMultipleEnumeration
                              instanceIdGroup
                                  .Aggregate(
                                      outerText + Environment.NewLine + CreateLockLevelInformationSubtext(lockRequestsList, instanceIdGroup.Key) +
                                      $" lock for the object with Guid '{instanceIdGroup.Key}' could not be acquired because:",

                                      (innerText, blockingLockInfo) =>
                                          innerText + Environment.NewLine + "The client '" +
                                          ConditionallyPerformTextReplacement(blockingLockInfo.ClientName) +
                                          "' of the process '" + ConditionallyPerformTextReplacement(blockingLockInfo.ProcessName) + "' and lock manager '" + ConditionallyPerformTextReplacement(blockingLockInfo.LockManagerName) +
                                          "' is currently holding " + (blockingLockInfo.Level == LockLevel.Exclusive ? "an" : "a") + " " +
                                          blockingLockInfo.Level.ToString().ToLower() + " lock for this instance."));
        }

        /// <summary>
        /// Performs lock acquisition for the specified list of lock requests with retries.
        /// </summary>
        /// <param name="lockRequests">The lock requests for which a lock shall be acquired.</param>
        private void AcquireLocksWithRetry(IEnumerable<VelnoLin.Services.ReadWriteLockService.Contracts.LockRequest> lockRequests)
        {
            var currentTry = 0;

            FaultException<LockFault> lockFaultException = null;

            // A null request list skips the loop, and because no fault was recorded the method
            // returns without acquiring or throwing anything.
            if (lockRequests != null)
            {
                var lockRequestsAsList = lockRequests.ToList();

                while (true)
                {
                    try
                    {
                        _lockManager.AcquireLocks(lockRequestsAsList);
                        return;
                    }
                    catch (FaultException<LockFault> faultException)
                    {
                        // Only lock faults are retried. Any other exception, including a client-id
                        // fault, leaves the loop at once and reaches the caller without a wait.
                        lockFaultException = faultException;
                    }

                    // With N configured tries the loop makes N + 1 calls and sleeps between them.
                    // For example, N = 3 gives 4 calls and 3 waits of
                    // MillisecondsToWaitBeforeRetry. N = 0 gives a single call with no wait. The
                    // check comes before the sleep so the last failure is not followed by a
                    // pointless wait.
                    if (currentTry >= NumberOfLockAcquisitionTries)
                    {
                        break;
                    }

                    // Thread.Sleep blocks the calling thread for each retry. The blocking call of
                    // AcquireLock or AcquireLocks lasts roughly tries times the wait when the lock
                    // stays held.
                    Thread.Sleep(MillisecondsToWaitBeforeRetry);

                    currentTry++;
                }
            }

            // Only the last fault is rethrown. Its blocking-lock details therefore describe the
            // final attempt, not the first one.
            if (lockFaultException != null)
            {
                throw lockFaultException;
            }
        }

        /// <summary>
        /// Performs lock acquisition for the specified lock request instance with retries.
        /// </summary>
        /// <param name="lockRequest">The lock request for which a lock shall be acquired.</param>
        private void AcquireLockWithRetry(VelnoLin.Services.ReadWriteLockService.Contracts.LockRequest lockRequest)
        {
            var currentTry = 0;

            FaultException<LockFault> lockFaultException = null;

            while (true)
            {
                // The recorded fault is cleared at the top of each pass, so a success after
                // earlier failures breaks out with nothing left to rethrow.
                lockFaultException = null;

                try
                {
                    _lockManager.AcquireLock(lockRequest);

                    break;
                }
                catch (FaultException<LockFault> faultException)
                {
                    lockFaultException = faultException;
                }

                if (currentTry >= NumberOfLockAcquisitionTries)
                {
                    break;
                }

                Thread.Sleep(MillisecondsToWaitBeforeRetry);

                currentTry++;
            }

            if (lockFaultException != null)
            {
                throw lockFaultException;
            }
        }

        /// <summary>
        /// Subscribes to lock notifications asynchronous.
        /// </summary>
        public async Task SubscribeToLockNotificationsAsync(Guid? patientGuid, CancellationToken cancellationToken)
        {
            await _lockManager.SubscribeToLockNotificationsAsync(patientGuid, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Subscribes to lock notifications.
        /// </summary>
        /// <param name="patientGuid">The patient guid.</param>
        public void SubscribeToLockNotifications(Guid? patientGuid)
        {
            _lockManager.SubscribeToLockNotifications(patientGuid);
        }

        /// <summary>
        /// Unsubscribes from lock notifications.
        /// </summary>
        /// <param name="patientGuid">The patient guid.</param>
        public void UnsubscribeFromLockNotifications(Guid? patientGuid)
        {
            _lockManager.UnsubscribeFromLockNotifications(patientGuid);
        }

        /// <summary>
        /// Unsubscribes from lock notifications.
        /// </summary>
        /// <param name="patientGuid">The patient guid.</param>
        /// <param name="cancellationToken">The cancellation token can be used to cancel the process prior to its finishing.</param>
        public async Task UnsubscribeFromLockNotificationsAsync(Guid? patientGuid, CancellationToken cancellationToken)
        {
            await _lockManager.UnsubscribeFromLockNotificationsAsync(patientGuid, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Acquires locks for specified LockRequests with retry. Blocking call, for
        /// the asynchronous counterpart see AcquireAsync.
        /// To release the acquired locks dispose the returned LockContainer.
        /// </summary>
        /// <param name="requests">LockRequests specifing the needed locks.</param>
        /// <returns>An object that can be used to keep the locks acquired.</returns>
        public ILockContainer Acquire(IEnumerable<LockRequest> requests)
        {
            // The returned container owns the acquired locks, and disposing it releases them.
            return LockContainer.Acquire(this, requests);
        }

        /// <summary>
        /// Acquires locks for specified LockRequests with retry.
        /// To release the acquired locks dispose the returned LockContainer.
        /// </summary>
        /// <param name="requests">LockRequests specifing the needed locks.</param>
        /// <returns>An object that can be used to keep the locks acquired.</returns>
        public Task<ILockContainer> AcquireAsync(IEnumerable<LockRequest> requests, CancellationToken cancellationToken = default)
        {
            return LockContainer.AcquireAsync(this, requests, cancellationToken);
        }

        /// <summary>
        /// Acquires a lock for a specified LockRequest with retry. Blocking call, for
        /// the asynchronous counterpart see AcquireAsync.
        /// To release the acquired lock dispose the returned LockContainer.
        /// </summary>
        /// <param name="request">LockRequests specifing the needed lock.</param>
        /// <returns>An object that can be used to keep the lock acquired.</returns>
        public ILockContainer Acquire(LockRequest request)
        {
            return LockContainer.Acquire(this, request);
        }

        /// <summary>
        /// Acquires a lock for a specified LockRequest with retry.
        /// To release the acquired lock dispose the returned LockContainer.
        /// </summary>
        /// <param name="request">LockRequest specifing the needed lock.</param>
        /// <returns>An object that can be used to keep the lock acquired.</returns>
        public Task<ILockContainer> AcquireAsync(LockRequest request, CancellationToken cancellationToken = default)
        {
            return LockContainer.AcquireAsync(this, request, cancellationToken);
        }

        /// <summary>
        /// Determines whether the specified guid can be acquire.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        /// <param name="level">The level.</param>
        /// <returns>
        /// 	<c>true</c> if the specified GUID can acquire; otherwise, <c>false</c>.
        /// </returns>
        public bool CanAcquire(Guid guid, LockLevel level)
        {
            return CanAcquire(new[] { guid }, level);
        }

        /// <summary>
        /// Determines whether the specified guids can be acquire.
        /// </summary>
        /// <param name="guids">The guids.</param>
        /// <param name="level">The level.</param>
        /// <returns>
        /// 	<c>true</c> if the specified GUID can acquire; otherwise, <c>false</c>.
        /// </returns>
        public bool CanAcquire(IEnumerable<Guid> guids, LockLevel level)
        {
            // An unregistered client answers false without asking the service for held locks.
            if (!_lockManager.IsRegistered)
            {
                return false;
            }

            // The guids are materialized once, because they are used both for the query and for
            // the per-guid check. A null argument throws here.
            var guidsAsList = guids.ToList();

            var locks = GetHeldLocks(guidsAsList, LockOwnerScope.Others);

            // Every guid has to pass. An empty guid list yields true.
            return guidsAsList.All(guid => CheckCanAcquire(guid, level, locks));
        }

        /// <summary>
        /// Dumps into string the specified lock requests with a message.
        /// </summary>
        /// <param name="lockRequests">The lock requests.</param>
        /// <param name="msg">The message.</param>
        /// <returns>A value containing the description of the <paramref name="lockRequests"/> and <paramref name="msg" />.</returns>
        public string Dump(IEnumerable<LockRequest> lockRequests, string msg)
        {
            return lockRequests.Dump(msg);
        }

        #endregion

        #region Helper methods

        private bool CheckCanAcquire(Guid guid, LockLevel level, IList<ILockInfo2> locks)
        {
            // Locks whose owner matches this lock manager's name are skipped, so the client's own
            // locks never block it.
            var entries = locks
                .Where(item => item.InstanceId.Equals(guid) && item.Owner != _lockManager.Name)
                .ToArray();

            switch (level)
            {
                case LockLevel.Read:
                    // A read is blocked only by another owner's exclusive lock. Other owners' read
                    // and write locks still allow it.
                    if (entries.Any(item => item.Level == LockLevel.Exclusive))
                    {
                        return false;
                    }

                    break;
                case LockLevel.Write:
                    // A write is blocked by another owner's write or exclusive lock, but not by
                    // their read locks.
                    if (entries.Any(item => item.Level == LockLevel.Exclusive || item.Level == LockLevel.Write))
                    {
                        return false;
                    }

                    break;
                case LockLevel.Exclusive:
                    // Entries already hold only locks on this guid, so this is true only when no
                    // other owner holds any lock on it. An exclusive lock therefore needs the
                    // instance to be free of every other owner's read, write and exclusive locks.
                    return entries.All(item => item.InstanceId != guid);
                default:
                    // Any level outside read, write and exclusive throws instead of reporting a
                    // result.
                    throw new NotSupportedException($"Lock level {level} is not supported.");
            }

            return true;
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the connection-state subscription is released here. The lock manager is not
        /// disposed, because it was passed in from outside. Setting the token to null makes
        /// repeated calls harmless.
        /// </summary>
        public void Dispose()
        {
            if (_connectionStateChangedEventSubscription != null && _eventAggregator != null)
            {
                _eventAggregator
                    .GetEvent<ConnectionStateChangedEvent>()
                    .Unsubscribe(_connectionStateChangedEventSubscription);

                _connectionStateChangedEventSubscription = null;
            }
        }

        #endregion
    }
}
