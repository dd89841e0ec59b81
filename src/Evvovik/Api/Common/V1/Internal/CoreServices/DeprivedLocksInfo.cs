using System;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// Immutable value passed to lock-loss callbacks for one deprived resource.
    /// </summary>
    internal class DeprivedLocksInfo : IDeprivedLocksInfo
    {
        public DeprivedLocksInfo(Guid deprivedMediaGuid, string clientFriendlyName)
        {
            DeprivedMediaGuid = deprivedMediaGuid;
            ClientFriendlyName = clientFriendlyName;
        }

        public Guid DeprivedMediaGuid { get; private set; }
        public string ClientFriendlyName { get; private set; }
    }
}
