/*
 * An action step that casts its input to a RabbitMQ client configuration request, runs the client
 * configuration operation, and wraps the outcome in a Response; exceptions become error responses.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;
    using System;
    using System.Threading;

    public class RabbitMQClientConfigurationStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            var result = new Response();

            // Declared outside the try so the catch can pass it on; it is still null there when
            // the cast itself threw.
            RabbitMQClientConfigurationRequest request = null;

            try
            {
                request = inputRequest.Cast<RabbitMQClientConfigurationRequest>();

                // Runs with CancellationToken.None, so this step can't be cancelled partway.
                RabbitMqClientConfigurationOperations.OpenExeConfiguration(request, CancellationToken.None);

                var response = new Response
                    {
                        Succeeded = true
                    };

                result = response.AppendInfo(request);
            }
            catch (Exception ex)
            {
                // If the cast failed, request is null here, so the error response carries no
                // request info.
                result = Response.CreateErrorResponse(ex, request,
                        "Could not write ServerName in notificationConfiguration.");
            }

            return result;
        }
    }
}
