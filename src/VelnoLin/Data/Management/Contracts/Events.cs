/*
 * Shares one static handler across the whole process for entity-change notifications.
 */
using System;

namespace VelnoLin.Data.Management.Contracts
{
        public class Events
        {
                public static EventHandler<EntityChangedNotification> OnEntityChanged;
        }
}
