/*
 * Holds a snapshot of port rule descriptors for a firewall adjustment action and exposes it
 * through IAdjustFirewallRules, with log text produced by the shared extension helper from that
 * same view.
 */
#region using

using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class AdjustFirewallRulesRequest : IActionRequest, IAdjustFirewallRules
	{
		#region construction

		readonly List<PortRuleDescriptor> portRuleDescriptors;

		public AdjustFirewallRulesRequest(IEnumerable<PortRuleDescriptor> portRuleDescriptors)
		{
			// Copying into a new list means later changes to the caller's sequence are not seen
			// here; a null argument throws ArgumentNullException from the List constructor.
			this.portRuleDescriptors = new List<PortRuleDescriptor>(portRuleDescriptors);
		}
        
		#endregion

		#region attributes

		/// <summary>
		/// Returns the internal list itself, so a caller that modifies it changes this request.
		/// </summary>
		public List<PortRuleDescriptor> PortRuleDescriptors => this.portRuleDescriptors;

		#endregion

		#region debug

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((IAdjustFirewallRules)this);

		#endregion
	}
}
