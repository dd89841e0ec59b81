/*
 * Turns NHibernate post-insert events for DTO entities into entity-changed notifications marked
 * Created, carrying the entity type and its Guid.
 */
using VelnoLin.Data.Management.Contracts;
using System;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.NHibernate
{
    public class NHibernatePostInsertListener : global::NHibernate.Event.IPostInsertEventListener
    {
        public void OnPostInsert(global::NHibernate.Event.PostInsertEvent @event)
        {
            var entityInfo = ListenerHelper.GetDtoTypeFromEventEntity(@event.Entity);
            if (entityInfo == null) return;

            // Nothing is raised when no handler is subscribed, and a missing Guid becomes
            // Guid.Empty.
            Events.OnEntityChanged?.Invoke(this, new EntityChangedNotification(entityInfo.Guid ?? Guid.Empty, entityInfo.Type, Operation.Created));
        }

        public Task OnPostInsertAsync(global::NHibernate.Event.PostInsertEvent @event, System.Threading.CancellationToken cancellationToken)
        {
            // Handlers finish before the completed task is returned, and the cancellation token is
            // not consulted.
            OnPostInsert(@event);
            return Task.CompletedTask;
        }
    }
}
