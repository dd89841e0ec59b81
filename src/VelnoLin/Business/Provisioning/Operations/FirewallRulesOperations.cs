namespace VelnoLin.Business.Provisioning.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Validators;
    using VelnoLin.Infrastructure.Core;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Infrastructure.Advanced.FirewallManagement;

    /// <summary>
    /// Contains operations for working with the Windows firewall.
    /// </summary>
    public static class FirewallRulesOperations
    {
        /// <summary>
        /// Replaces existing matching inbound firewall rules with the rules for the given port rule descriptors.
        /// </summary>
        /// <param name="adjustFirewallRules">The values used for adjusting firewall rules.</param>
        /// <param name="infos">Information messages on adjusting the firewall rules.</param>
        /// <param name="warnings">Hints for the caller of the operation.</param>
        /// <param name="cancellationToken">A token which can be used to cancel running this operation.</param>
        /// <exception cref="OperationCanceledException">The operation was cancelled via <paramref name="cancellationToken"/>.</exception>
        public static void AdjustFirewallRules(IAdjustFirewallRules adjustFirewallRules, out IReadOnlyCollection<string> infos, out IReadOnlyCollection<string> warnings, CancellationToken cancellationToken)
        {
            FirewallRulesValidation.Assert(adjustFirewallRules);

            var firewallHandler = new FirewallHandler();
            var localInfos = new List<string>();
            var localWarnings = new List<string>();

            // The outputs point at the working lists before anything can throw, so messages
            // gathered before an exception are already in them.
            infos = localInfos;
            warnings = localWarnings;

            cancellationToken.ThrowIfCancellationRequested();

            string ruleAddingErrors;
            // The same variable receives errors from the firewall state check and later from
            // AddInboundRule, which sets it for each rule.
            var isFirewallEnabled = firewallHandler.IsAnyFirewallProfileEnabled(out ruleAddingErrors, localInfos);

            if (!string.IsNullOrEmpty(ruleAddingErrors))
            {
                throw new ProvisioningException("Cannot add firewall rules. Determining whether Windows firewall is enabled failed. " + ruleAddingErrors);
            }

            // With every profile disabled, nothing is removed or added; the caller gets only a
            // warning.
            if (!isFirewallEnabled)
            {
                localWarnings.Add("Windows firewall is turned off, so no rules have been added. If you decide to turn on the Windows firewall later, please rerun the SIDEXIS Server Provisioning Wizard.");
                return;
            }

            // Rules are handled one descriptor at a time: matching rules are removed, then the new
            // rule is added. A failure stops the loop, so earlier descriptors keep their new rules
            // and later ones are left unchanged.
            foreach (PortRuleDescriptor currentPortRuleDescriptor in adjustFirewallRules.PortRuleDescriptors)
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    // Any exception from removal, including ProvisioningException, is wrapped
                    // again with the descriptor in the message.
                    DoRemoveAllMatchingFirewallRules(firewallHandler, currentPortRuleDescriptor.Name, localInfos);
                }
                catch (Exception ruleRemovingException)
                {
                    throw new ProvisioningException(string.Format("Cannot remove matching Windows firewall rule for current port rule descriptor: {0}. Details: {1}", currentPortRuleDescriptor, ruleRemovingException.ToLogMessage()));
                }

                // Checked again after removal, so cancelling here leaves this descriptor with no
                // rule.
                cancellationToken.ThrowIfCancellationRequested();

                firewallHandler.AddInboundRule(currentPortRuleDescriptor, out ruleAddingErrors);
                if (!string.IsNullOrEmpty(ruleAddingErrors))
                {
                    throw new ProvisioningException(string.Format("Cannot add firewall rule for current port rule descriptor: {0} {1}", currentPortRuleDescriptor, ruleAddingErrors));
                }
            }
        }

        /// <summary>
        /// Removes all matching firewall rules.
        /// </summary>
        /// <param name="firewallRuleNames">The names to match on.</param>
        /// <param name="infos">Information messages from removing.</param>
        /// <param name="warnings">Hints for the caller of the operation.</param>
        /// <param name="cancellationToken">A token which can be used to cancel running this operation.</param>
        public static void RemoveFirewallRules(IEnumerable<string> firewallRuleNames, out IReadOnlyCollection<string> infos, out IReadOnlyCollection<string> warnings, CancellationToken cancellationToken)
        {
            Assertion.NotNull(firewallRuleNames, nameof(firewallRuleNames));

            var firewallHandler = new FirewallHandler();
            var localInfos = new List<string>();
            var localWarnings = new List<string>();

            infos = localInfos;
            warnings = localWarnings;

            cancellationToken.ThrowIfCancellationRequested();

            string errorMessagesOnLoadingFirewallRules;
            var isFirewallEnabled = firewallHandler.IsAnyFirewallProfileEnabled(out errorMessagesOnLoadingFirewallRules, localInfos);

            if (!string.IsNullOrEmpty(errorMessagesOnLoadingFirewallRules))
            {
                throw new ProvisioningException("Cannot remove firewall rules. Determining whether Windows firewall is enabled failed. " + errorMessagesOnLoadingFirewallRules);
            }

            // A disabled firewall turns this into a warning-only no-op, even when rule names were
            // given.
            if (!isFirewallEnabled)
            {
                localWarnings.Add("Windows firewall is turned off, so no rules have been removed.");
                return;
            }

            // The names are read only after the firewall check; an empty sequence removes nothing.
            // The first failing name throws and the remaining names are not processed.
            foreach (string firewallRuleName in firewallRuleNames)
            {
                cancellationToken.ThrowIfCancellationRequested();

                DoRemoveAllMatchingFirewallRules(firewallHandler, firewallRuleName, localInfos);
            }
        }

        /// <summary>
        /// Matches by name across inbound rules, so all duplicates left by earlier runs are removed
        /// in one call.
        /// </summary>
        private static void DoRemoveAllMatchingFirewallRules(FirewallHandler firewallHandler, string firewallRuleName, List<string> infoMessages)
        {
            string ruleRemovingErrors;
            var removedFirewallRules = firewallHandler.RemoveAllMatchingInboundRules(firewallRuleName, out ruleRemovingErrors, infoMessages);

            if (!string.IsNullOrEmpty(ruleRemovingErrors))
            {
                throw new ProvisioningException("Cannot remove matching Windows firewall rule: " + firewallRuleName + ". Details: " + ruleRemovingErrors);
            }

            // A name with no matching rule adds no message.
            if (removedFirewallRules > 0)
            {
                infoMessages.Add(string.Format("Removed {0} existing Windows firewall rule(s) for current firewall rule name: {1}.", removedFirewallRules, firewallRuleName));
            }
        }
    }
}
