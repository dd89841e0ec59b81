/*
 * Checks that a firewall-rule adjustment request and its port rule descriptor collection are
 * non-null before the request is used.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class FirewallRulesValidation
    {
        public static void Assert(this IAdjustFirewallRules adjustFirewallRules)
        {
            Assertion.NotNull(adjustFirewallRules, () => adjustFirewallRules);
            // Only the collection is checked: an empty collection passes, and the descriptors
            // inside it are not inspected.
            Assertion.NotNull(adjustFirewallRules.PortRuleDescriptors, () => adjustFirewallRules.PortRuleDescriptors);
        }
    }
}
