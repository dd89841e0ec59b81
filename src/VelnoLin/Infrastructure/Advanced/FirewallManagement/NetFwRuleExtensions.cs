/*
 * Formats a Windows firewall rule as one log line of quoted key-value pairs for its name,
 * description, interface types, protocol and ports.
 */
using NetFwTypeLib;
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Text;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    public static class NetFwRuleExtensions
    {
        /// <summary>
        /// Converts the Windows firewall <see cref="NetFwTypeLib.INetFwRule"/> object to a readable log string.
        /// </summary>
        /// <param name="netFwRule">The NetFw rule object.</param>
        public static string ToLogString(this INetFwRule netFwRule)
        {
            Assertion.NotNull(netFwRule, () => netFwRule);

            StringBuilder logMessage = new StringBuilder();

            logMessage.AppendFormat("Name = '{0}' ", netFwRule.Name);
            logMessage.AppendFormat("Description = '{0}' ", netFwRule.Description);
            logMessage.AppendFormat("InterfaceType = '{0}' ", netFwRule.InterfaceTypes);

            // Enum.GetName returns null when the rule's protocol number matches no named
            // NET_FW_IP_PROTOCOL_ member, so the next line prints "Unknown" instead of an empty
            // value.
            string strProtocol = Enum.GetName(typeof(NET_FW_IP_PROTOCOL_), netFwRule.Protocol);
            logMessage.AppendFormat("Protocol = '{0}' ", strProtocol ?? "Unknown");

            logMessage.AppendFormat("LocalPorts = '{0}' ", netFwRule.LocalPorts);
            logMessage.AppendFormat("RemotePorts = '{0}' ", netFwRule.RemotePorts);

            // Every pair ends with a space, so the result carries a trailing space.
            return logMessage.ToString();
        }
    }
}
