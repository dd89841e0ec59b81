/*
 * Pairs a Changed event with a Signal method for viewset change payloads.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    public interface IViewsetChangedBroker
    {
        event Action<ViewsetChangedPayload> Changed;
        void Signal(ViewsetChangedPayload payload);
    }
}
