/*
 * One lost or expiring lock, holding the resource Guid and a client friendly name, delivered in
 * lists through LockedOutEventHandler.
 */
using System;

namespace VelnoLin.Services.LockingService.Contracts.Client
{
    public class DeprivedLockInfo
    {
        public DeprivedLockInfo(Guid resource, string clientFriendlyName)
        {
            Resource = resource;
            ClientFriendlyName = clientFriendlyName;
        }

        public Guid Resource { get; private set; }
        public string ClientFriendlyName { get; private set; }
    }
}
