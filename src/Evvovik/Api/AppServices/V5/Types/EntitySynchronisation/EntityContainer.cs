/*
 * Records one entity change as a read-only value: id, type name, operation and time. The
 * constructor sets all four once and does not check or convert any of them.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.EntitySynchronisation
{
    public class EntityContainer
    {
        public EntityContainer(Guid guid, string typeString, ChangeOperationType changeOperation, DateTime timeStampUtc)
        {
            Guid = guid;
            TypeString = typeString;
            ChangeOperation = changeOperation;
            TimeStampUtc = timeStampUtc;
        }

        public DateTime TimeStampUtc { get; }
        public Guid Guid { get; }
        public string TypeString { get; }
        public ChangeOperationType ChangeOperation { get; }
    }
}
