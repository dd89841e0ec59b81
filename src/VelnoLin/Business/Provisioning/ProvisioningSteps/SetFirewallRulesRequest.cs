namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Advanced.FirewallManagement;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Represents a request for setting firewall rules.
    /// </summary>
    public class FirewallRulesRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FirewallRulesRequest"/> class.
        /// </summary>
        /// <param name="portRuleDescriptors">
        /// The port rule descriptors.
        /// </param>
        public FirewallRulesRequest(IEnumerable<PortRuleDescriptor> portRuleDescriptors)
        {
            // The rules are copied into a new list, so later changes to the caller's sequence do
            // not affect the request. A null argument throws ArgumentNullException, so the null
            // branch in the log method cannot be reached through the constructor.
            this.PortRuleDescriptors = new List<PortRuleDescriptor>(portRuleDescriptors);
        }

        /// <summary>
        /// Gets the port rule descriptors.
        /// </summary>
        public List<PortRuleDescriptor> PortRuleDescriptors { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Converts an object content to its string representation.
        /// </summary>
        /// <returns>
        /// A string representation of the object.
        /// </returns>
        public string ToLogMessageInternal()
        {
            if (this.PortRuleDescriptors == null)
            {
                return "Port rule descriptors: null.";
            }

            if (this.PortRuleDescriptors.Count == 0)
            {
                return "Port rule descriptors: none.";
            }

            return $"Port rule descriptors: {string.Join(", ", this.PortRuleDescriptors)}";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for the <see cref="FirewallRulesRequest"/> class.
    /// </summary>
    public static class FirewallRulesRequestExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Asserts the content of the request.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this FirewallRulesRequest request)
        {
            Assertion.NotNull(request, () => request);
            // An empty rule list is accepted, and the individual rules are not validated.
            Assertion.NotNull(request.PortRuleDescriptors, () => request.PortRuleDescriptors);
        }

        #endregion
    }
}
