/*
 * Carries a registration Guid and its buffer capacity, so the event handler can create missing
 * buffers outside the recipients lock.
 */
using System;

namespace Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend
{
    internal class GuidQueueLengthPair
    {
        public GuidQueueLengthPair(Guid guid, int maxQueueLength)
        {
            this.Guid = guid;
            this.MaxQueueLength = maxQueueLength;
        }

        public Guid Guid { get;}
        public int MaxQueueLength { get; }
    }
}
