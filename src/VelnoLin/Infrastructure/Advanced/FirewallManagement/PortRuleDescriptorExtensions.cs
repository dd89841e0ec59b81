/*
 * Adds an Assert extension that passes the rule, its Name and its LocalPorts to Assertion checks,
 * in that order. RemotePorts and Protocol are not checked.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    public static class PortRuleDescriptorExtensions
    {
        public static void Assert(this PortRuleDescriptor descriptor)
        {
            Assertion.NotNull(descriptor, () => descriptor);
            Assertion.NotNullOrEmpty(descriptor.Name, () => descriptor.Name);
            Assertion.NotNull(descriptor.LocalPorts, () => descriptor.LocalPorts);
        }
    }
}
