/*
 * Tracks which patient model is currently registered and decides whether a new registration is
 * allowed, using the locker's read-lock availability, a count of outstanding registration-change
 * locks, and the registered validator delegates. A registration runs under an async mutex in this
 * order: it takes a read lock on the incoming patient, awaits every interceptor, moves the
 * per-patient update subscription and the bulk-change subscription, and swaps the held lock. It
 * then sets RegisteredPatient and moves the lock-notification subscription. The two
 * registration-changed events are published only after the mutex is released. Background handlers
 * for patient updates, bulk changes and refresh advisories swap RegisteredPatient for a newer
 * model of the same patient under the same mutex and publish an update event. While any
 * registration-change lock is outstanding, the manager attaches itself as a closing stakeholder
 * and objects to closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.ConnectionStateMonitor;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;
using PatientRegistrationChangedEvent = VelnoLin.Business.PatientManagement.Contracts.Events.PatientRegistrationChangedEvent;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Global instance for clients and APIs to explicitly manage a patients access lock and assignment to APIs.
    /// </summary>
    public sealed class PatientRegistrationManager : IPatientRegistrationManager, IClosable, IDisposable
    {
        private readonly IPatientManager                    _patientManager;
        private readonly IFenterixEventAggregator                _eventAggregator;
        private readonly ILocker                            _locker;
        private readonly IPatientClosable                   _patientClosable;
        private readonly WeakEventSubscriptionManager    _subscriptions;
        /// <summary>
        /// Validators and interceptors are stored together in this collection with their owner
        /// object, and each read picks out one delegate type with GetDelegates.
        /// </summary>
        private readonly WeakDelegateCollection             _wdc = new WeakDelegateCollection();
        /// <summary>
        /// Serializes registrations and the three background handlers, so a model swap, its
        /// subscription moves and its lock swap never interleave with another.
        /// </summary>
        private readonly AsyncLock                          _mutex = new AsyncLock();

        /// <summary>
        /// Read lock on the registered patient, held until ApplyPatientLock replaces it; a null
        /// registration replaces it with null.
        /// </summary>
        private ILockContainer _patientLock;
        /// <summary>
        /// Returned from CanCloseQuery while change locks are outstanding, and also used as the
        /// monitor that keeps the counter and the stakeholder attach/detach in step.
        /// </summary>
        private QueryObjection _registrationChangeLockObjection = new QueryObjection(string.Empty);
        /// <summary>
        /// Number of undisposed handles from AcquireRegistrationChangeLock; any value above zero
        /// makes CanRegisterPatient return false.
        /// </summary>
        private int _registrationChangeLockCount;

        /// <summary>
        /// Instantiate a new patient registration manager.
        /// </summary>
        public PatientRegistrationManager(IPatientManager patientManager,
                                          ILocker locker,
                                          IPatientClosable patientClosable,
                                          IFenterixEventAggregator eventAggregator)
        {
            _patientManager = patientManager;
            _locker = locker;
            _patientClosable = patientClosable;
            _eventAggregator = eventAggregator;

            // Refresh advisories are subscribed for the object's whole lifetime and handled on a
            // background thread by OnRefreshAdvised.
            _subscriptions = new WeakEventSubscriptionManager(this, _eventAggregator);
            _subscriptions.Subscribe<DataIntegrityRefreshAdvisedEvent, RefreshAdvisedEventArgs>(OnRefreshAdvised, FenterixThreadOption.BackgroundThread);
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public IPatientModel RegisteredPatient { get; private set; }

        /// <inheritdoc cref="IPatientRegistrationManager" />
        public void Dispose()
        {
            // Drops the event subscriptions and every stored validator and interceptor, then
            // disposes the mutex.
            _subscriptions.Dispose();
            _wdc.RemoveAll();
            _mutex.Dispose();
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public bool CanRegisterPatient(IPatientModel patient)
        {
            // Captured first, so every validator receives the same candidate/current pair.
            var current = RegisteredPatient;

            // A null candidate means unregistering; it skips the lock check and only the
            // validators decide.
            if (patient is not null)
            {
                // CanAcquire runs with lock notifications subscribed for the candidate, and the
                // finally removes that subscription whether the query returns or throws.
                _locker.SubscribeToLockNotifications(patient.Guid);
                try
                {
                    if (!_locker.CanAcquire(patient.Guid, LockLevel.Read))
                        return false;
                }
                finally
                {
                    _locker.UnsubscribeFromLockNotifications(patient.Guid);
                }
            }

            if (_registrationChangeLockCount == 0)
            {
                // Every validator must approve, and All is true when none are registered. Example:
                // validators returning true then false give false; with no validators, a patient
                // whose read lock is available is accepted.
                return _wdc.GetDelegates<PatientRegistrationValidator>().All(validator => validator(patient, current));
            }
            else
            {
                return false;
            }
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public async Task RegisterPatientAsync(IPatientModel patient, CancellationToken cancellationToken = default)
        {
            // The previous patient, used to decide the subscription moves and passed as the old
            // value of both published events.
            var current = RegisteredPatient;

            using (await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false))
            {
                // Checked again inside the mutex; a refusal throws before any lock is taken.
                if (!CanRegisterPatient(patient))
                    throw new FenterixNotAllowedException();

                ILockContainer patientLock = null;

                // Explicitly place edit lock to keep patient from modifying whilst broadcasting chanages, so that all stakeholders receive data in the same state.
                if (patient is not null)
                {
                    // Acquired before the interceptors run, so the read lock is already held while
                    // they react; unregistering acquires nothing and leaves patientLock null.
                    patientLock = await _locker.AcquireAsync(new LockRequest(patient.Guid, LockLevel.Read, LockType.Patient, patient.Guid), cancellationToken).ConfigureAwait(false);
                }

                try
                {
                    // All interceptors run concurrently and must finish before any subscription
                    // changes. They receive CancellationToken.None, so the caller's token does not
                    // reach them, and a failure in any of them lands in the catch.
                    await Task.WhenAll(_wdc.GetDelegates<PatientRegistrationInterceptorAsync>()
                                           .Select(callback => callback(patient, RegisteredPatient, CancellationToken.None)))
                              .ConfigureAwait(false);

                    if (patient is not null)
                    {
                        // Bulk-change subscription follows the null/non-null transition:
                        // null→patient adds it, patient→null removes it, patient→patient keeps the
                        // existing one. The per-patient update subscription is always added for
                        // the new Guid.
                        await _subscriptions.SubscribeAsync<PatientUpdatedEvent, PatientUpdatedEventArgs>(OnPatientUpdated, patient.Guid, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);
                        // The bulk changes are subscribed once, while any patient is registered.
                        if (current is null)
                            await _subscriptions.SubscribeAsync<PatientBulkChangeEvent, PatientBulkChangeEventArgs>(OnPatientBulkChange, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);
                    }
                    else if (current is not null)
                    {
                        await _subscriptions.UnsubscribeAsync<PatientBulkChangeEvent, PatientBulkChangeEventArgs>(OnPatientBulkChange, cancellationToken).ConfigureAwait(false);
                    }

                    if (current is not null)
                    {
                        await _subscriptions.UnsubscribeAsync<PatientUpdatedEvent, PatientUpdatedEventArgs>(OnPatientUpdated, current.Guid, cancellationToken).ConfigureAwait(false);
                    }

                    // Disposes the previous patient's lock and keeps the new one, or null when
                    // unregistering.
                    ApplyPatientLock(patientLock);
                }
                catch 
                {
                    // On any failure the fresh lock is released and rethrown, leaving
                    // RegisteredPatient, the previously held lock and the lock-notification
                    // subscriptions unchanged.
                    patientLock?.Dispose();

                    throw;
                }

                // Set only after the whole try block succeeded.
                RegisteredPatient = patient;

                if (current is not null)
                {
                    // Lock notifications follow the registered patient: the old Guid is removed
                    // before the new one is added.
                    await _locker.UnsubscribeFromLockNotificationsAsync(current.Guid, cancellationToken).ConfigureAwait(false);
                }

                if (patient is not null)
                {
                    await _locker.SubscribeToLockNotificationsAsync(patient.Guid, cancellationToken).ConfigureAwait(false);
                }
            }

            // Published outside the mutex, so handlers that take the mutex do not wait on this
            // call. The newer event takes (new, old) while the older one takes (old, new).
            await _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().PublishAsync(new PatientRegistrationChangedEventArgs(patient, current), cancellationToken).ConfigureAwait(false);
            // The first version of the event, which most subscribers take.
            await _eventAggregator.GetEvent<Contracts.PatientRegistrationChangedEvent>().PublishAsync(new FenterixValueChangedEventArgs<IPatientModel>(current, patient), cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public void RegisterPatient(IPatientModel patient)
        {
            var current = RegisteredPatient;

            // The same reference, including null to null, returns without locking, validating or
            // publishing.
            if (ReferenceEquals(current, patient))
                return;

            using (_mutex.Wait())
            {
                if (!CanRegisterPatient(patient))
                    throw new FenterixNotAllowedException();

                ILockContainer patientLock = null;

                // Explicitly place edit lock to keep patient from modifying whilst broadcasting chanages, so that all stakeholders receive data in the same state.
                if (patient is not null)
                {
                    patientLock = _locker.Acquire(new LockRequest(patient.Guid, LockLevel.Read, LockType.Patient, patient.Guid));
                }

                try
                { 
                    // Interceptors are async, so they run on a thread-pool task while this thread
                    // blocks. A failure arrives as an AggregateException wrapping the
                    // interceptor's exception.
                    Task.Run(async () => 
                     {
                        await Task.WhenAll(_wdc.GetDelegates<PatientRegistrationInterceptorAsync>()
                                               .Select(callback => callback(patient, RegisteredPatient, CancellationToken.None)))
                                  .ConfigureAwait(false);
                     }).Wait();

                    if (patient is not null)
                    {
                        // Same subscription moves as RegisterPatientAsync, through the synchronous
                        // subscription calls.
                        _subscriptions.Subscribe<PatientUpdatedEvent, PatientUpdatedEventArgs>(OnPatientUpdated, patient.Guid, FenterixThreadOption.BackgroundThread);
                        if (current is null)
                            _subscriptions.Subscribe<PatientBulkChangeEvent, PatientBulkChangeEventArgs>(OnPatientBulkChange, FenterixThreadOption.BackgroundThread);
                    }
                    else if (current is not null)
                    {
                        _subscriptions.Unsubscribe<PatientBulkChangeEvent, PatientBulkChangeEventArgs>(OnPatientBulkChange);
                    }

                    if (current is not null)
                    {
                        _subscriptions.Unsubscribe<PatientUpdatedEvent, PatientUpdatedEventArgs>(OnPatientUpdated, current.Guid);
                    }

                    ApplyPatientLock(patientLock);
                }
                catch 
                {
                    patientLock?.Dispose();

                    throw;
                }

                RegisteredPatient = patient;

                if (current is not null)
                {
                    _locker.UnsubscribeFromLockNotifications(current.Guid);
                }

                if (patient is not null)
                {
                    _locker.SubscribeToLockNotifications(patient.Guid);
                }
            }

            // Both events are published after the mutex is released, in the same order as the
            // async path.
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Publish(new PatientRegistrationChangedEventArgs(patient, current));
            _eventAggregator.GetEvent<Contracts.PatientRegistrationChangedEvent>().Publish(new FenterixValueChangedEventArgs<IPatientModel>(current, patient));
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public void AddPatientRegistrationValidator(object owner, PatientRegistrationValidator validatorCallback)
        {
            // Stored with its owner; RemovePatientRegistrationValidator needs the same owner and
            // delegate to remove it.
            _wdc.Add(validatorCallback, owner);
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public void RemovePatientRegistrationValidator(object owner, PatientRegistrationValidator validatorCallback)
        {
            _wdc.Remove(validatorCallback, owner);
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public void AddPatientRegistrationInterceptor(object owner, PatientRegistrationInterceptorAsync interceptorCallback)
        {
            _wdc.Add(interceptorCallback, owner);
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public void RemovePatientRegistrationInterceptor(object owner, PatientRegistrationInterceptorAsync interceptorCallback)
        {
            _wdc.Remove(interceptorCallback, owner);
        }

        /// <inheritdoc cref="IPatientRegistrationManager"/>
        public IDisposable AcquireRegistrationChangeLock()
        {
            // The objection doubles as the monitor, so the increment and the attach are done
            // together. Example: two acquires raise the count to 2 with one attach; releasing both
            // brings it to 1, then to 0 with one detach.
            var objection = _registrationChangeLockObjection;

            lock (objection)
            {
                Interlocked.Increment(ref _registrationChangeLockCount);

                if (_registrationChangeLockCount == 1)
                    _patientClosable?.AttachPatientClosingStakeholder(this);

                // Disposing the handle calls ReleaseRegistrationChangeLock.
                return new DisposableHandle(ReleaseRegistrationChangeLock);
            }
        }

        /// <summary>
        /// Runs on a background thread for updates to a subscribed Guid. The Guid is checked again
        /// under the mutex because the registration may have moved to another patient since the
        /// event was raised.
        /// </summary>
        private void OnPatientUpdated(PatientUpdatedEventArgs eventArgs)
        {
            bool patientChanged = false;

            using (_mutex.Wait())
            {
                var current = RegisteredPatient;

                Guid? currentGuid = current?.Guid;

                if (currentGuid is not null && currentGuid.Value == eventArgs.PatientGuid)
                {
                    // Only a model that differs by Equals replaces the registered one and raises
                    // the update event.
                    if (!Equals(RegisteredPatient, eventArgs.NewModel))
                    {
                        RegisteredPatient = eventArgs.NewModel;
                        patientChanged = true;
                    }
                }
            }

            if (patientChanged)
            {
                // Published outside the mutex; the new and old models are wrapped in Lazy to match
                // the event's argument shape.
                _eventAggregator.GetEvent<PatientRegistrationUpdatedEvent>()
                                .Publish(new PatientRegistrationUpdatedEventArgs(eventArgs.PatientGuid,
                                                                                 new Lazy<IPatientModel>(() => eventArgs.NewModel),
                                                                                 new Lazy<IPatientModel>(() => eventArgs.OldModel)));
            }
        }

        /// <summary>
        /// Each change is a tuple of Guid, old model and new model, as the argument order passed to
        /// PatientRegistrationUpdatedEventArgs shows.
        /// </summary>
        private void OnPatientBulkChange(PatientBulkChangeEventArgs eventArgs)
        {
            PatientRegistrationUpdatedEventArgs? updateEvent = default;

            using (_mutex.Wait())
            {
                // Keeps only entries for the registered Guid that carry both models. When several
                // match, the last one wins. Example: A m1→m2 then A m2→m3 registers m3 and reports
                // old m2.
                var result = eventArgs.Changes.Where(IsRegisteredPatient).ToArray();

                if (result.Any())
                {
                    var update = result.Last();

                    var newPatient = update.Item3.Value;

                    // A null new model is ignored, so a bulk change never unregisters the patient.
                    if (newPatient is not null && !Equals(RegisteredPatient, newPatient))
                    {
                        RegisteredPatient = newPatient;

                        updateEvent = new PatientRegistrationUpdatedEventArgs(update.Item1, update.Item3, update.Item2);
                    }
                }
            }

            if (updateEvent is not null)
            {
                _eventAggregator.GetEvent<PatientRegistrationUpdatedEvent>().Publish(updateEvent);
            }
        }

        private void OnRefreshAdvised(RefreshAdvisedEventArgs args)
        {
            // Only advisories carrying the Switched flag are handled; all others return at once.
            if (!args.Reason.HasFlag(DataIntegrityRefreshTriggerReason.Switched))
                return;

            PatientRegistrationUpdatedEventArgs? updateEvent = default;

            var oldPatient = default(IPatientModel);
            var newPatient = default(IPatientModel);

            using (_mutex.Wait())
            {
                if (RegisteredPatient is not null)
                {
                    oldPatient = RegisteredPatient;
                    // Reloads the registered patient by Guid, including deleted patients. Any
                    // result that differs by Equals replaces RegisteredPatient, and that includes
                    // a null result.
                    newPatient = _patientManager.TryGetPatient(RegisteredPatient.Guid, allowDeleted: true);

                    if (!Equals(RegisteredPatient, newPatient))
                    {
                        updateEvent = new PatientRegistrationUpdatedEventArgs(oldPatient.Guid, new Lazy<IPatientModel>(() => newPatient), new Lazy<IPatientModel>(() => oldPatient));

                        RegisteredPatient = newPatient;
                    }
                }
            }

            if (updateEvent is not null)
            {
                _eventAggregator.GetEvent<PatientRegistrationUpdatedEvent>().Publish(updateEvent);
            }
        }

        /// <summary>
        /// Replaces the held patient lock with the supplied one, releasing the previous lock.
        /// </summary>
        private void ApplyPatientLock(ILockContainer patientLock)
        {
            // Releases the previously held lock before storing the new reference.
            if (_patientLock is not null)
                _patientLock.Dispose();

            _patientLock = patientLock;
        }

        IEnumerable<QueryObjection> IClosable.CanCloseQuery()
        {
            // An empty sequence lets closing proceed, while the single objection blocks it as long
            // as any change lock is outstanding.
            if (_registrationChangeLockCount == 0)
                return Array.Empty<QueryObjection>();
            else
                return new[] { _registrationChangeLockObjection };
        }

        /// <summary>
        /// The manager takes part in closing only through CanCloseQuery, so closing and closed need
        /// no action.
        /// </summary>
        void IClosable.OnClosing()
        {
            
        }

        void IClosable.OnClosed()
        {
           
        }

        /// <summary>
        /// Mirrors AcquireRegistrationChangeLock under the same monitor; the detach happens only
        /// when the count returns to zero.
        /// </summary>
        private void ReleaseRegistrationChangeLock()
        {
            var objection = _registrationChangeLockObjection;

            lock (objection)
            {
                Interlocked.Decrement(ref _registrationChangeLockCount);

                if (_registrationChangeLockCount == 0)
                    _patientClosable?.DetachPatientClosingStakeholder(this);
            }
        }

        /// <summary>
        /// With no registered patient, the Guid is compared against null and never matches, so no
        /// change is selected.
        /// </summary>
        private bool IsRegisteredPatient((Guid, Lazy<IPatientModel>?, Lazy<IPatientModel>?) change)
        {
            var guid = change.Item1;

            if (Equals(guid, RegisteredPatient?.Guid) && change.Item2 is not null && change.Item3 is not null)
                return true;

            return false;
        }
    }
}
