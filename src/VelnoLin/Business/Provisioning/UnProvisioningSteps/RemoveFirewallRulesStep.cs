// ReSharper disable once CheckNamespace

using System;
using System.Linq;
using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Removes firewall rules by descriptor name, returning the operation's info and warnings in
    /// the response.
    /// </summary>
    public class RemoveFirewallRulesStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            // Declared before the try so the catch can pass it to the error response; it is still
            // null if the cast throws.
            AdjustFirewallRulesRequest request = default;

            Response response;

            try
            {
                request = inputRequest.CastTo<AdjustFirewallRulesRequest>();

                // A null PortRuleDescriptors makes Select throw, which the catch reports like any
                // other failure.
                FirewallRulesOperations.RemoveFirewallRules(request.PortRuleDescriptors.Select(portRule => portRule.Name).ToArray(), out var outInfoList, out var outWarningList, CancellationToken.None);

                // Warnings are appended without clearing Succeeded, so a removal that only warns
                // still counts as success.
                response = new Response { Succeeded = true }.AppendInfo(request)
                    .AppendInfo(outInfoList)
                    .AppendWarning(outWarningList);
            }
            catch (Exception exception)
            {
                response = Response.CreateErrorResponse(exception, request, "Error on removing firewall rules.");
            }

            return response;
        }
    }
}
