/*
 * Creates or updates server configuration files as a job-engine action step. The logger given to
 * the constructor is kept and passed, with the cast request, into an asynchronous configuration
 * operation. Execute runs that operation through a synchronous helper, because the step interface
 * returns a Response directly. Exceptions from the cast or the operation become an error response.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System;
using System.Threading;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Step that provisions the server configuration files
    /// </summary>
    public class ServerConfigurationFileStep : IActionStep
    {
        /// <summary>
        /// Set once by the constructor and handed to every configuration-file operation this step
        /// runs.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Step that provisions the server configuration files
        /// </summary>
        /// <param name="logger"></param>
        public ServerConfigurationFileStep(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Execute method for job engine
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            AdjustServerConfigurationFilesRequest request = null;
            Response response = null;

            try
            {
                request = inputRequest.CastTo<AdjustServerConfigurationFilesRequest>();

                // The explicit type arguments tie the method group to a logger-and-request
                // signature. CancellationToken.None leaves the operation uncancellable from here.
                AsyncExtensions.CallSynchronous<ILogger, AdjustServerConfigurationFilesRequest>(ServerConfigurationFileOperations.CreateOrUpdateConfigurationFilesAsync, _logger, request, CancellationToken.None);

                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch(Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on server configuration file provisioning.");
            }

            return response;
        }
    }
}
