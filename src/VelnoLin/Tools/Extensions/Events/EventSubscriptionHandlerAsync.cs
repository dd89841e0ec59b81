/*
 * Asynchronous handler that receives a selection Guid, the new registration count and a
 * cancellation token.
 */
namespace VelnoLin.Tools.Extensions.Events
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public delegate Task EventSubscriptionHandlerAsync(Guid selectionGuid,int newRegistrationCount, CancellationToken cancellationToken);
}
