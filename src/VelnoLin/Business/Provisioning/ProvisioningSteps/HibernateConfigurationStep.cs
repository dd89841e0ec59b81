/*
 * Writes a connection string into the Hibernate configuration as a job-engine action step. The
 * request is cast to its specific type and passed to the configuration operation, and a successful
 * Response carries the request details.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System;
using System.Threading;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Configures Hibernate configuration file
    /// </summary>
    public class HibernateConfigurationStep : IActionStep
    {
        /// <summary>
        /// Configures Hibernate configuration file
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            HibernateConfigurationRequest request = null;
            Response response = null;

            try
            {
                request = inputRequest.CastTo<HibernateConfigurationRequest>();

                HibernateConfigurationOperations.WriteConnectionString(request, CancellationToken.None);

                response = new Response() { Succeeded = true }.AppendInfo(request);
            }
            catch(Exception ex)
            {
                // Any exception from the cast or the write lands here, and request is null if the
                // cast failed, so null is what gets passed along.
                response = Response.CreateErrorResponse(ex, request, "Error on Hibernate configuration.");
            }

            return response;
        }
    }
}
