/*
 * Relays viewset-changed payloads: Changed adds and removes handlers on a weak multicast delegate,
 * and Signal invokes that delegate with the payload.
 */
using System;
using VelnoLin.Tools.Weak;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Sidexis.Business.Common.Viewsets
{
    public class ViewsetChangedBroker : IViewsetChangedBroker
    {
        public event Action<ViewsetChangedPayload> Changed
        {
            add { _changed = WeakMulticastDelegateOfType<WeakMulticastDelegate>.CombineUnique(_changed, value); }
            remove { _changed = WeakMulticastDelegateOfType<WeakMulticastDelegate>.Remove(_changed, value); }
        }

        public void Signal(ViewsetChangedPayload payload)
        {
            _changed.InvokeSafe(payload);
        }

        /// <summary>
        /// Seeded with a no-op action so the field already holds a delegate before any handler is
        /// added.
        /// </summary>
        private WeakMulticastDelegate _changed =
            WeakMulticastDelegateOfType<WeakMulticastDelegate>.CombineUnique(null, new Action(() => { }));
    }
}
