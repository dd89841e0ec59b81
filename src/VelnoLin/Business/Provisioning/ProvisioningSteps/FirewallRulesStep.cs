/*
 * Runs the firewall adjustment as a job engine step. It casts the generic request to its concrete
 * type, runs the static operation without cancellation, and copies the operation's info and
 * warning output into a successful Response; any exception becomes an error response instead.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Threading;

    using JobEngine;
    using JobEngine.ActionSteps;

    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;

    public class FirewallRulesStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            // Starts as null so the catch block can still pass it on when the cast itself throws.
            AdjustFirewallRulesRequest request = null;

            try
            {
                request = inputRequest.CastTo<AdjustFirewallRulesRequest>();

                FirewallRulesOperations.AdjustFirewallRules(request, out var information, out var warnings, CancellationToken.None);

                response = new Response { Succeeded = true }
                    .AppendInfo(request)
                    .AppendWarning(warnings)
                    .AppendInfo(information);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on adjusting firewall rules.");
            }

            return response;
        }
    }
}
