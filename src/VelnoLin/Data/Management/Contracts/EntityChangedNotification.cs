/*
 * Immutable record of one entity change, giving the entity's Guid, its type, the operation and
 * when the notification was created.
 */
using System;

namespace VelnoLin.Data.Management.Contracts
{
        public class EntityChangedNotification
        {
                public EntityChangedNotification(Guid guid, Type entityType, Operation operation)
                {
                        Guid = guid;
                        EntityType = entityType;
                        Operation = operation;
                        // The timestamp is taken in UTC inside the constructor, so it records the
                        // moment this object was built rather than a time passed in by the caller.
                        TimeStampUtc = DateTime.UtcNow;
                }

                public Guid Guid { get; }
                public Type EntityType { get; }
                public Operation Operation { get; }
                public DateTime TimeStampUtc { get; }
        }
}
