/*
 * Removes inbound firewall rules that match a port rule descriptor and reports the outcome through
 * the out response and the two log lists. If removal reports an error, the descriptor is compared
 * with the existing rules. An error from that comparison, or any difference found, becomes an
 * error response, while no differences is only logged as a warning. The response stays null on
 * success and in the warning case.
 */
namespace VelnoLin.Business.Provisioning.Helper
{
    using System.Collections.Generic;
    using System.Linq;

    using VelnoLin.Business.Provisioning.ProvisioningSteps;
    using VelnoLin.Infrastructure.Advanced.FirewallManagement;
    using VelnoLin.Services.Core;

    public class FirewallRulesHelper
    {
        public static void RemoveFireWallRule(
            FirewallRulesRequest request,
            PortRuleDescriptor portRuleDescriptor,
            FirewallHandler firewallHandler,
            List<string> logMessages,
            List<string> logWarnings,
            out Response response)
        {
            // Null means no error; only the two failure branches assign a response.
            response = null;

            // remove all existing matching rules for inbound communication having same properties as port rule descriptor

            var numberOfRulesRemoved = firewallHandler.RemoveAllMatchingInboundRules(
                portRuleDescriptor,
                out var ciplusErrorMessage,
                logMessages);

            // A non-empty error message, not the removed count, marks failure, and the count is
            // ignored on this path.
            if (!string.IsNullOrEmpty(ciplusErrorMessage))
            {
                // The same message variable is passed by ref, so the next check sees any error
                // that the difference lookup reports in it.
                var differenceMessages = firewallHandler.GetInboundRuleDifferences(
                    portRuleDescriptor,
                    ref ciplusErrorMessage);

                if (!string.IsNullOrEmpty(ciplusErrorMessage))
                {
                    response = Response.CreateErrorResponse(
                        request,
                        logMessages,
                        @"Cannot remove matching Windows firewall rule for current port rule descriptor: {0}. Error getting rule differences. {1}",
                        portRuleDescriptor,
                        ciplusErrorMessage);
                    return;
                }

                if (differenceMessages.Any())
                {
                    response = Response.CreateErrorResponse(
                        request,
                        logMessages,
                        @"Cannot remove Windows firewall rule for current port rule descriptor: {0}. Found differences to existing Windows firewall rules. {1}",
                        portRuleDescriptor,
                        string.Join(" ", differenceMessages));
                    return;
                }

                // With no differences, the existing rule already matches the descriptor, so this
                // is only a warning and the response stays null.
                logWarnings.Add(
                    $@"Cannot remove Windows firewall rules for current port rule descriptor: {portRuleDescriptor}. Found existing Windows firewall rule with same settings.");
                return;
            }

            // Nothing is logged when no rules matched.
            if (numberOfRulesRemoved > 0)
            {
                logMessages.Add(
                    $@"Removed {numberOfRulesRemoved} existing Windows firewall rule(s) for current port rule descriptor: {portRuleDescriptor}");
            }
        }
    }
}
