/*
 * Wraps a batch of entity changes into one read-only notification, with a session id, sequence
 * number and overflow flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.AppServices.V5.Types.EntitySynchronisation
{
    public class EntityNotification
    {
        public EntityNotification(IEnumerable<EntityContainer> entities, Guid sessionId, bool bufferOverflow, int sequenceNr)
        {
            // ToArray takes a one-time snapshot, so later changes to the source sequence don't
            // show here. A null input leaves Entities null rather than empty.
            Entities = entities?.ToArray();
            SessionId = sessionId;
            SequenceNumber = sequenceNr;
            BufferOverflow = bufferOverflow;
            // The timestamp comes from the clock at construction, not from any of the entities.
            NotificationTimestampUtc = DateTime.UtcNow;
        }

        public bool BufferOverflow { get; }
        public DateTime NotificationTimestampUtc { get; }
        public Guid SessionId { get; }
        public EntityContainer[] Entities { get; }
        public int SequenceNumber { get; }
    }
}
