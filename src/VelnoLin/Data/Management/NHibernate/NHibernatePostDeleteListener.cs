/*
 * Relays NHibernate post-delete events as entity-changed notifications with the Deleted operation.
 * Entities the helper cannot describe are ignored, and the async variant does the same synchronous
 * work before returning a completed task.
 */
using VelnoLin.Data.Management.Contracts;
using System;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.NHibernate
{
    public class NHibernatePostDeleteListener : global::NHibernate.Event.IPostDeleteEventListener
    {
        public void OnPostDelete(global::NHibernate.Event.PostDeleteEvent @event)
        {
            var entityInfo = ListenerHelper.GetDtoTypeFromEventEntity(@event.Entity);
            if (entityInfo == null) return;

            // Entities without a Guid, such as plain DtoBase types, are reported with Guid.Empty.
            Events.OnEntityChanged?.Invoke(this, new EntityChangedNotification(entityInfo.Guid ?? Guid.Empty, entityInfo.Type, Operation.Deleted));
        }

        public Task OnPostDeleteAsync(global::NHibernate.Event.PostDeleteEvent @event, System.Threading.CancellationToken cancellationToken)
        {
            OnPostDelete(@event);
            return Task.CompletedTask;
        }
    }
}
