/*
 * Payload that names an order by its Guid; Guid.Empty is rejected with an exception at
 * construction, so OrderGuid is never empty.
 */
using System;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class HomePayload
    {
        public Guid OrderGuid { get; private set; }

        public HomePayload(Guid orderGuid)
        {
            if (orderGuid == Guid.Empty)
            {
                throw new FenterixInvalidOperationException("The order guid must not be empty. Use an overload without HomePayload instead.");
            }
            OrderGuid = orderGuid;
        }
    }
}
