using NetFwTypeLib;
using VelnoLin.Infrastructure.Advanced.FirewallManagement.Mapper;
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    /// <summary>
    /// The Windows firewall handler.
    /// <see cref="https://learn.microsoft.com/en-us/windows/win32/api/netfw/nn-netfw-inetfwpolicy2"/>
    /// <see cref="https://learn.microsoft.com/en-us/windows/win32/api/netfw/nn-netfw-inetfwrule"/>
    /// </summary>
    public class FirewallHandler
    {
        /// <summary>
        ///  Adds an inbound port firewall rule.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="errorMessage">Error message, if any.</param>
        public void AddInboundRule(PortRuleDescriptor descriptor, out string errorMessage)
        {
            // Failures never throw out of this method; every exception ends up in errorMessage, so
            // callers must check it for emptiness.
            try
            {
                PortRuleDescriptorExtensions.Assert(descriptor);

                // A fresh rule object is created on every call; nothing is written to the system
                // until it is added to the policy's Rules collection.
                INetFwRule inboundRule = ((INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule")));

                inboundRule.Name = descriptor.Name;
                inboundRule.Description = descriptor.Description;
                inboundRule.Enabled = descriptor.IsEnabled;
                inboundRule.Direction = NetFwRuleDirectionMapper.GetNetFwRuleDirectionByIsInbound(descriptor.IsInbound);
                inboundRule.Action = NetFwActionMapper.GetNetFwActionByAllowTraffic(descriptor.AllowTraffic);
                // Interface types are assigned before protocol and ports. If the mapping fails,
                // the method returns early and the rule is never added.
                EvaluateInterfaceTypes(inboundRule, descriptor.InterfaceType, out errorMessage);

                // An empty message means the interface type was applied. The early return leaves
                // errorMessage set to the prefixed text.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Adding inbound port rule failed. " + errorMessage;
                    return;
                }

                // The protocol is set before the ports because the firewall API accepts port
                // values only once the protocol uses ports.
                inboundRule.Protocol = NetFwIpProtocolMapper.GetNetFwIpProtocol(descriptor.Protocol);
                inboundRule.LocalPorts = descriptor.LocalPorts.ToString();
                inboundRule.RemotePorts = descriptor.RemotePorts.ToString();

                INetFwPolicy2 firewallPolicy = ((INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2")));

                // Adding a rule whose name already exists creates a second rule with that name.
                // GetInboundRulesCount can be used to detect this.
                firewallPolicy.Rules.Add(inboundRule);
            }
            catch (Exception ex)
            {
                errorMessage = ex.GetType().FullName + " on adding an inbound firewall rule. " + ex.Message;
            }
        }

        /// <summary>
        /// Retrieves the number of inbound firewall rules matching a given firewall rule name. Performs a case insensitive check.
        /// </summary>
        /// <param name="firewallRuleName">Name of the firewall rule.</param>
        public int GetInboundRulesCount(string firewallRuleName, out string errorMessage)
        {
            // Zero is returned both when nothing matches and when an exception occurs, so the
            // count is meaningful only if errorMessage is empty.
            errorMessage = string.Empty;
            int count = 0;

            try
            {
                Assertion.NotNullOrWhiteSpace(firewallRuleName, nameof(firewallRuleName));

                // Every rule is counted regardless of direction. Only the name is compared, and
                // the comparison uses the invariant culture and ignores case.
                count = ((INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2")))
                    .Rules
                    .Cast<INetFwRule>()
                    .Count(rule => string.Equals(firewallRuleName, rule.Name, StringComparison.InvariantCultureIgnoreCase));
            }
            catch (Exception ex)
            {
                errorMessage = ex.GetType().FullName + " on adding an inbound firewall rule. " + ex.Message;
            }

            return count;
        }

        /// <summary>
        /// Removes all firewall rules matching the firewall rule name.
        /// </summary>
        /// <param name="firewallRuleName">Name of the firewall rule.</param>
        /// <param name="errorMessage">Error message, if any.</param>
        public int RemoveAllMatchingInboundRules(string firewallRuleName, out string errorMessage, List<string> logMessages)
        {
            int removedEntries = 0;
            errorMessage = string.Empty;
            try
            {
                Assertion.NotNullOrWhiteSpace(firewallRuleName, nameof(firewallRuleName));
                // The null check runs inside the try block, so a null list is reported through
                // errorMessage instead of being thrown.
                Assertion.NotNull(logMessages, () => logMessages);

                INetFwPolicy2 firewallPolicy = ((INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2")));

                // The matching rules are copied into a list first, so the loop below does not read
                // the collection it removes entries from.
                var firewallRules = firewallPolicy
                    .Rules
                    .Cast<INetFwRule>()
                    .Where(rule => string.Equals(firewallRuleName, rule.Name, StringComparison.InvariantCultureIgnoreCase))
                    .ToList();

                foreach (var firewallRule in firewallRules)
                {
                    removedEntries++;
                    logMessages.Add("Removing existing Windows firewall rule <" + firewallRule.ToLogString() + ">.");
                    // Removal is by name, so a single call may delete every rule with that name.
                    // removedEntries counts loop passes, not confirmed deletions.
                    firewallPolicy.Rules.Remove(firewallRuleName);
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.GetType().FullName + " on adding an inbound firewall rule. " + ex.Message;
            }

            // If an exception occurs partway through, the count of entries already processed is
            // still returned along with errorMessage.
            return removedEntries;
        }

        /// <summary>
        /// Evaluates the <see cref="InterfaceType"/> for each firewall active in the Operating System and assigned to this rule.
        /// </summary>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="errorMessage">Error message, if any.</param>
        private void EvaluateInterfaceTypes(INetFwRule rule, InterfaceType interfaceType, out string errorMessage)
        {
            errorMessage = string.Empty;
            string evaluatedValue = string.Empty;

            try
            {
                // evaluatedValue is captured before assignment so that the catch message shows
                // which mapped string the rule rejected.
                evaluatedValue = NetFwInterfaceTypeMapper.GetNetFwInterfaceType(interfaceType);

                rule.InterfaceTypes = evaluatedValue;
            }
            catch (Exception ex)
            {
                errorMessage = string.Format("{0} on evaluating interface type: '{1}'. Evaluated value: '{2}'. {3}", ex.GetType().FullName, interfaceType, evaluatedValue, ex.Message);
            }

            return;
        }

        /// <summary>
        /// Determines whether any firewall profile (domain, private, public) is active and enabled.
        /// <see cref="https://learn.microsoft.com/en-us/windows/win32/api/netfw/nf-netfw-inetfwpolicy2-get_firewallenabled"/>
        /// </summary>
        /// <remarks>
        /// Check out this resource for further information on the <see cref="NET_FW_PROFILE_TYPE2_"/> enumeration and its implementation:
        /// <see cref="https://learn.microsoft.com/en-us/windows/win32/api/netfw/ne-netfw-net_fw_profile_type2_"/>
        /// </remarks>
        /// <param name="errorMessage">Error message, if any.</param>
        /// <param name="logMessages">Logging messages.</param>
        /// <returns>True, if any firewall profile (domain, private, public) is active and enabled; otherwise, false.</returns>
        public bool IsAnyFirewallProfileEnabled(out string errorMessage, List<string> logMessages)
        {
            // This check sits outside the try block, so unlike the other failures a null
            // logMessages list propagates to the caller.
            Assertion.NotNull(logMessages, () => logMessages);

            errorMessage = string.Empty;
            bool isEnabled = false;
            try
            {
                INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

                // CurrentProfileTypes is a bit mask, and several profiles can be active at once. A
                // value with both the domain and public bits set checks both of them.
                int currentlyActiveProfiles = firewallPolicy.CurrentProfileTypes;
                bool isProfileActive = false;
                bool isDomainProfileEnabled = false;

                isProfileActive = (currentlyActiveProfiles & (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN) == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN;
                if (isProfileActive)
                {
                    // An inactive profile is reported as disabled even if its own enabled flag is
                    // set, so only active profiles count toward the result.
                    isDomainProfileEnabled = firewallPolicy.FirewallEnabled[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN];
                }
                logMessages.Add(string.Format("Windows firewall domain profile. Active: '{0}'. Enabled: '{1}'.", isProfileActive, isDomainProfileEnabled));

                bool isPrivateProfileEnabled = false;
                isProfileActive = (currentlyActiveProfiles & (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE) == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE;
                if (isProfileActive)
                {
                    isPrivateProfileEnabled = firewallPolicy.FirewallEnabled[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE];
                }
                logMessages.Add(string.Format("Windows firewall private profile. Active: '{0}'. Enabled: '{1}'.", isProfileActive, isPrivateProfileEnabled));

                bool isPublicProfileEnabled = false;
                isProfileActive = (currentlyActiveProfiles & (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC) == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;
                if (isProfileActive)
                {
                    isPublicProfileEnabled = firewallPolicy.FirewallEnabled[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC];
                }
                logMessages.Add(string.Format("Windows firewall public profile. Active: '{0}'. Enabled: '{1}'.", isProfileActive, isPublicProfileEnabled));

                // The result is true if at least one active profile is enabled. If every profile
                // is inactive, the result is false.
                isEnabled = isDomainProfileEnabled | isPrivateProfileEnabled | isPublicProfileEnabled;
            }
            catch (Exception ex)
            {
                errorMessage = ex.GetType().FullName + " on retrieving firewall enabled state. " + ex.Message;
            }

            return isEnabled;
        }
    }
}
