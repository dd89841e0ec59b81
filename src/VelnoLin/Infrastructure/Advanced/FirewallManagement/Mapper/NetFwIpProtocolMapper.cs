/*
 * Translates between the Protocol enum and the integer protocol numbers used with the firewall,
 * with one method for each direction. Both methods use the same three pairs, so any value one of
 * them accepts maps back to itself through the other, and any other value throws.
 */
using System;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement.Mapper
{
    internal abstract class NetFwIpProtocolMapper
    {
        public static int GetNetFwIpProtocol(Protocol protocol)
        {
            Assertion.NotNull(protocol, () => protocol);

            switch (protocol)
            {
                case Protocol.Tcp:
                    // 6 and 17 are the standard IP protocol numbers for TCP and UDP.
                    return 6;
                case Protocol.Udp:
                    return 17;
                case Protocol.Any:
                    // 256 lies outside the 0–255 range of IP protocol numbers, so it cannot clash
                    // with a real protocol; here it stands for Any.
                    return 256;
                default:
                    throw new InvalidOperationException(string.Format("Unexpected protocol: '{0}'.", protocol));
            }
        }

        public static Protocol GetNetFwIpProtocol(int netFwIpProtocol)
        {
            if (netFwIpProtocol == 6) return Protocol.Tcp;
            if (netFwIpProtocol == 17) return Protocol.Udp;
            if (netFwIpProtocol == 256) return Protocol.Any;
            // Other numbers, such as 1, throw here instead of falling back to Any.
            throw new ArgumentOutOfRangeException(string.Format("Unexpected netFwIpProtocol: '{0}'.", netFwIpProtocol));
        }
    }
}
