/*
 * Bridges the platform's patient events to API callbacks. Each Register method wraps the caller's
 * callback in a delegate that turns platform patient models into PatientSummary payloads. It
 * subscribes that delegate on a background thread and returns a Subscription whose Dispose
 * unsubscribes that same delegate instance.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.Internal.DomainModel;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class ApplicationEvents : IApplicationEvents
    {
        /// <summary>
        /// Each call to Dispose runs the stored unsubscribe action again.
        /// </summary>
        private class Subscription : IDisposable
        {
            private readonly Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                _unsubscribe();
            }
        }
        private readonly IFenterixEventAggregator _fenterixEventAggregator;

        public ApplicationEvents(IFenterixEventAggregator fenterixEventAggregator)
        {
            _fenterixEventAggregator = fenterixEventAggregator;
        }

        public IDisposable RegisterForPatientRegistration(Action<PatientRegisteredPayload> callback)
        {
            // Registration changes carry an old and a new patient; either may be null and then
            // becomes a null summary in the payload.
            Action<FenterixValueChangedEventArgs<IPatientModel>> wrappedCallback = args =>
                {
                    callback(new PatientRegisteredPayload(ToSummary(args.OldValue), ToSummary(args.NewValue)));
                };

            _fenterixEventAggregator.GetEvent<PatientRegistrationChangedEvent>()
                .Subscribe(wrappedCallback, FenterixThreadOption.BackgroundThread, true);

            // The lambda keeps wrappedCallback, so Unsubscribe receives the exact delegate that
            // was passed to Subscribe; a freshly built wrapper would not match it.
            return new Subscription(() => _fenterixEventAggregator.GetEvent<PatientRegistrationChangedEvent>()
                .Unsubscribe(wrappedCallback));
        }

        public IDisposable RegisterForPatientModification(Action<PatientModifiedPayload> callback)
        {
            Action<IPatientModel> wrappedCallback = args =>
                {
                    callback(new PatientModifiedPayload(ToSummary(args)));
                };

            _fenterixEventAggregator.GetEvent<PatientSavedEvent>()
                .Subscribe(wrappedCallback, FenterixThreadOption.BackgroundThread, true);

            return new Subscription(() => _fenterixEventAggregator.GetEvent<PatientSavedEvent>()
                .Unsubscribe(wrappedCallback));
        }

        /// <summary>
        /// A null model yields a null summary instead of reaching the PatientSummary constructor.
        /// </summary>
        private static PatientSummary ToSummary(IPatientModel that)
        {
            return that != null
                ? new PatientSummary(that)
                : null;
        }
    }
}
