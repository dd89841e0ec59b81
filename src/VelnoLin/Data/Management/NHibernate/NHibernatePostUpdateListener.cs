/*
 * Publishes an Updated entity-changed notification after NHibernate updates a DTO entity. It uses
 * the shared helper to read the entity's type and Guid and skips entities that are not DTOs.
 */
using VelnoLin.Data.Management.Contracts;
using System;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.NHibernate
{
    public class NHibernatePostUpdateListener : global::NHibernate.Event.IPostUpdateEventListener
    {
        /// <summary>
        /// Raises the entity changed event for an updated DTO.
        /// </summary>
        /// <param name="event">NHibernate post update event.</param>
        public void OnPostUpdate(global::NHibernate.Event.PostUpdateEvent @event)
        {
            var entityInfo = ListenerHelper.GetDtoTypeFromEventEntity(@event.Entity);
            // The helper returns null for entities that derive from neither DTO base, so those
            // updates raise nothing.
            if (entityInfo == null) return;

            Events.OnEntityChanged?.Invoke(this, new EntityChangedNotification(entityInfo.Guid ?? Guid.Empty, entityInfo.Type, Operation.Updated));

        }

        public Task OnPostUpdateAsync(global::NHibernate.Event.PostUpdateEvent @event, System.Threading.CancellationToken cancellationToken)
        {
            // The async path reuses the synchronous handler and ignores the cancellation token.
            OnPostUpdate(@event);
            return Task.CompletedTask;
        }
    }
}
