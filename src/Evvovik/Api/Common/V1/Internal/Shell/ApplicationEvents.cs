/*
 * Turns the event aggregator's patient events into API payloads. Each Register method wraps the
 * caller's callback in a converter from patient models to summaries. It subscribes that wrapper on
 * a background thread and returns a disposable whose Dispose unsubscribes the same wrapper.
 */
using System;
using System.Windows;

using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events.Contracts;

using Evvovik.Api.Common.V1.Internal.DomainModel;
using Evvovik.Api.Common.V1.Shell;

using IDialog = Evvovik.Api.Common.V1.Shell.IDialog;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class ApplicationEvents : IApplicationEvents
    {
        private readonly IFenterixEventAggregator _fenterixEventAggregator;

        public ApplicationEvents(IFenterixEventAggregator fenterixEventAggregator)
        {
            _fenterixEventAggregator = fenterixEventAggregator;
        }

        public IDisposable RegisterForPatientRegistration(Action<PatientRegisteredPayload> callback)
        {
            // Old and new values are converted separately. A null side, such as no patient before
            // the first registration, becomes a null summary.
            Action<FenterixValueChangedEventArgs<IPatientModel>> wrappedCallback = args =>
                callback(new PatientRegisteredPayload(
                    ToSummary(args.OldValue),
                    ToSummary(args.NewValue))
                );
            
            // With keepSubscriberReferenceAlive set, the aggregator holds the wrapper strongly, so
            // it stays subscribed until the returned object is disposed. Callbacks run on a
            // background thread, not the UI thread.
            _fenterixEventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(wrappedCallback, FenterixThreadOption.BackgroundThread, keepSubscriberReferenceAlive: true);
            // Unsubscribe must receive the same wrappedCallback instance that was subscribed,
            // which is why the closure captures it.
            return new Subscription(() => _fenterixEventAggregator.GetEvent<PatientRegistrationChangedEvent>().Unsubscribe(wrappedCallback));
        }

        public IDisposable RegisterForPatientModification(Action<PatientModifiedPayload> callback)
        {
            Action<IPatientModel> wrappedCallback = args =>
                callback(new PatientModifiedPayload(
                    ToSummary(args)
                ));
            
            _fenterixEventAggregator.GetEvent<PatientSavedEvent>().Subscribe(wrappedCallback, FenterixThreadOption.BackgroundThread, keepSubscriberReferenceAlive: true);
            return new Subscription(() => _fenterixEventAggregator.GetEvent<PatientSavedEvent>().Unsubscribe(wrappedCallback));
        }

        /// <summary>
        /// Passes null through instead of building a summary around a missing patient.
        /// </summary>
        private static PatientSummary ToSummary(IPatientModel that)
        {
            return that != null ? new PatientSummary(that) : null;
        }

        private class Subscription : IDisposable
        {
            private readonly Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                // Each Dispose call runs the unsubscribe action again, because no flag guards it.
                _unsubscribe();
            }
        }
    }
}
