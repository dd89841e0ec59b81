/*
 * Passes remote-control window messages from the event aggregator to any number of callbacks added
 * through RegisterForChange. The constructor subscribes once, on a background thread. Each
 * registration adds itself to a shared list under a lock on this instance and removes itself again
 * on Dispose. Every message is copied into the API's own RemoteControlWindowMessage before any
 * callback sees it.
 */
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Api.Common.V1.RemoteControl;
using Evvovik.Business.DirectDentalHost.Contracts.XGEvents;
using System;
using System.Collections.Generic;
using SidexisRemoteControlWindowMessage = Evvovik.Sidexis.Business.Common.Contracts.Events.RemoteControlWindowMessage;

namespace Evvovik.Api.Common.V1.Internal.Runtime
{
    internal class LegacyRemoteEventSource : ILegacyRemoteEventSource
    {
        private readonly List<EventRegistration> _eventRegistrations;

        public LegacyRemoteEventSource(IFenterixEventAggregator eventAggregator)
        {
            _eventRegistrations = new List<EventRegistration>();
            eventAggregator.GetEvent<RemoteControlWindowEvent>()
                .Subscribe(OnRemoteControlWindowEvent, FenterixThreadOption.BackgroundThread);
        }

        private void OnRemoteControlWindowEvent(SidexisRemoteControlWindowMessage evt)
        {
            EventRegistration[] registrations;
            lock (this)
            {
                // The callbacks run on a copy taken under the lock and called outside it, so a
                // callback may register or dispose without changing the list being walked. A
                // registration disposed after the copy can still be reached, but once its callback
                // is null, Invoke does nothing.
                registrations = _eventRegistrations.ToArray();
            }
            foreach (var it in registrations)
            {
                it.Invoke(evt);
            }
        }

        public IDisposable RegisterForChange(Action<RemoteControlWindowMessage> callback)
        {
            return new EventRegistration(this, callback);
        }

        private class EventRegistration : IDisposable
        {
            private readonly LegacyRemoteEventSource _legacyRemoteEventSource;
            private Action<RemoteControlWindowMessage> _callback;

            public EventRegistration(LegacyRemoteEventSource legacyRemoteEventSource, Action<RemoteControlWindowMessage> callback)
            {
                _legacyRemoteEventSource = legacyRemoteEventSource;
                _callback = callback;
                lock (_legacyRemoteEventSource)
                {
                    _legacyRemoteEventSource._eventRegistrations.Add(this);
                }
            }

            public void Invoke(SidexisRemoteControlWindowMessage message)
            {
                // Builds a new message for each callback from Msg, WParam and LParam.
                _callback?.Invoke(new RemoteControlWindowMessage(message.Msg, message.WParam, message.LParam));
            }

            public void Dispose()
            {
                lock (_legacyRemoteEventSource)
                {
                    _legacyRemoteEventSource._eventRegistrations.Remove(this);
                }
                _callback = null;
            }
        }
    }
}
