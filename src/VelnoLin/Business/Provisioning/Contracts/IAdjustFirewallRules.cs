/*
 * Exposes port rule descriptors as a List, whose contents stay mutable despite the getter-only
 * property.
 */
using System.Collections.Generic;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IAdjustFirewallRules
  {
    List<PortRuleDescriptor> PortRuleDescriptors { get; }
  }
}
