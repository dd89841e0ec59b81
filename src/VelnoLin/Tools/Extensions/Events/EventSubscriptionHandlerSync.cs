/*
 * Synchronous counterpart that takes the selection Guid and the new registration count.
 */
namespace VelnoLin.Tools.Extensions.Events
{
    using System;

    public delegate void EventSubscriptionHandlerSync(Guid selectionGuid,int newRegistrationCount);
}
