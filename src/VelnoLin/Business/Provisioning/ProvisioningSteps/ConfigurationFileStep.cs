/*
 * Adapts the job engine's generic action request into an XML configuration file modification and
 * reports the outcome as a Response rather than letting exceptions escape.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Threading;
    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;

    public class ConfigurationFileStep : IActionStep
    {
        public Response Execute(IActionRequest configurationFileRequest)
        {
            ModifyXmlConfigurationFilesRequest currentStep = null;

            Response resultConfiguration = new Response();

            try
            {
                // Assigned inside the try so the catch block can still attach the request; if this
                // cast throws, currentStep stays null and the error response carries no request.
                currentStep = configurationFileRequest.CastTo<ModifyXmlConfigurationFilesRequest>();

                ModifyXmlConfigurationFilesOperations.ModifyXmlConfigurationFiles(currentStep, CancellationToken.None);

                resultConfiguration = new Response { Succeeded = true }.AppendInfo(currentStep);
            }
            catch (Exception e)
            {
                resultConfiguration = Response.CreateErrorResponse(e, currentStep, $"Error on configuration file provisioning.");
            }

            return resultConfiguration;
        }
    }
}
