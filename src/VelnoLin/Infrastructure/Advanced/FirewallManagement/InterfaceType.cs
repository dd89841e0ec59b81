using System;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    /// <summary>
    /// The network interface types a firewall rule applies to; flags, so a rule can name several.
    /// </summary>
    [Flags]
    public enum InterfaceType
    {
        Lan = 0x1,
        RemoteAccess = 0x2,
        Wireless = 0x4,
        /// <summary>
        /// Every interface type.
        /// </summary>
        All = Lan | RemoteAccess | Wireless
    }
}
