/*
 * Relays the legacy remote-control window event to API callbacks. The constructor subscribes once
 * on the UI thread. Each EventRegistration adds itself to the shared list when constructed and
 * removes itself on Dispose, and both steps lock on the source instance. On each event the list is
 * copied under that lock, and the legacy message is converted into a new API message for each
 * callback.
 */
using System;
using System.Collections.Generic;
using Evvovik.Api.Common.V2.RemoteControl;
using Evvovik.Business.DirectDentalHost.Contracts.XGEvents;
using VelnoLin.Tools.Extensions.Events.Contracts;
using ILegacyMessage = Evvovik.Sidexis.Business.Common.Contracts.Events.RemoteControlWindowMessage;
using IApiMessage = Evvovik.Api.Common.V2.RemoteControl.RemoteControlWindowMessage;

namespace Evvovik.Api.Common.V2.Internal.Runtime
{
    internal class LegacyRemoteEventSource : ILegacyRemoteEventSource
    {
        /// <summary>
        /// Guarded by the lock on the owning LegacyRemoteEventSource instance; it is changed only
        /// by EventRegistration.
        /// </summary>
        private readonly List<EventRegistration> _eventRegistrations;

        public LegacyRemoteEventSource(IFenterixEventAggregator eventAggregator)
        {
            _eventRegistrations = new List<EventRegistration>();

            eventAggregator
                .GetEvent<RemoteControlWindowEvent>()
                .Subscribe(OnRemoteControlWindowEvent, FenterixThreadOption.UIThread);
        }

        private void OnRemoteControlWindowEvent(ILegacyMessage evt)
        {
            // The list is copied under the same lock that add and remove take, so a callback that
            // disposes its own registration during dispatch does not change the enumerated copy.
            EventRegistration[] registrations;
            lock (this)
            {
                registrations = _eventRegistrations.ToArray();
            }
            foreach (var eventRegistration in registrations)
            {
                eventRegistration.Invoke(evt);
            }
        }

        /// <summary>
        /// The callback is live as soon as this returns; disposing the returned object stops
        /// delivery.
        /// </summary>
        public IDisposable RegisterForChange(Action<IApiMessage> callback)
        {
            return new EventRegistration(this, callback);
        }

        private class EventRegistration : IDisposable
        {
            private readonly LegacyRemoteEventSource _legacyRemoteEventSource;
            /// <summary>
            /// Not readonly because Dispose clears it to stop delivery.
            /// </summary>
            private Action<IApiMessage> _callback;

            public EventRegistration(LegacyRemoteEventSource legacyRemoteEventSource, Action<IApiMessage> callback)
            {
                _legacyRemoteEventSource = legacyRemoteEventSource;
                _callback = callback;
                lock (_legacyRemoteEventSource)
                {
                    _legacyRemoteEventSource._eventRegistrations.Add(this);
                }
            }

            public void Invoke(ILegacyMessage message)
            {
                // Reading the field into a local once means a Dispose that clears the field after
                // the null check cannot cause the invocation of a null delegate.
                var callback = _callback;
                if (callback != null)
                {
                    // Each callback receives its own API message built from Msg, WParam and
                    // LParam.
                    callback(new IApiMessage(message.Msg, message.WParam, message.LParam));
                }
            }

            public void Dispose()
            {
                lock (_legacyRemoteEventSource)
                {
                    _legacyRemoteEventSource._eventRegistrations.Remove(this);
                }
                // Cleared after removal from the list; a dispatch that reaches this
                // registration afterwards skips the null callback.
                _callback = null;
            }
        }
    }
}
