/*
 * An action step that casts its input to a RabbitMQ server configuration request and configures
 * the server, logging through the injected logger. It returns success with request info, or an
 * error response when anything throws.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Services.Core;
    using System;
    using System.Threading;

    public class RabbitMQServerConfigurationStep : IActionStep
    {
        /// <summary>
        /// Passed on to the configuration operation; this class writes no log entries itself.
        /// </summary>
        private readonly ILogger _logger;

        public RabbitMQServerConfigurationStep(ILogger logger)
        {
            _logger = logger;
        }

        public Response Execute(IActionRequest inputRequest)
        {
            var result = new Response();

            // Kept outside the try for the catch; it stays null if the cast throws, and that null
            // is what the error response gets.
            RabbitMqServerConfigurationRequest request = null;

            try
            {
                request = inputRequest.Cast<RabbitMqServerConfigurationRequest>();

                // No cancellation is possible, since CancellationToken.None is passed.
                RabbitMQServerConfigurationOperations.ConfigureRabbitMqServer(request, CancellationToken.None, _logger);

                var response = new Response
                    {
                        Succeeded = true
                    };

                result = response.AppendInfo(request);
            }
            catch (Exception ex)
            {
                result = Response.CreateErrorResponse(ex, request, "Error on setup RabbitMQ.");
            }

            return result;
        }
    }
}
