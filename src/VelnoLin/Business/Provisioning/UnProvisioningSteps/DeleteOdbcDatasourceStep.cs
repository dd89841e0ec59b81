/*
 * Runs the un-provisioning step that removes an ODBC data source. The action request is cast to
 * OdbcDatasourceRequest and passed to OdbcDatasourceOperations.DeleteDataSource, and the result
 * becomes a Response whose info carries both the error list and the request.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Services.Core;
using System;
using System.Threading;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Represents the step of UnProvisioning for deleting an ODBC datasource
    /// </summary>
    public class DeleteOdbcDatasourceStep : IActionStep
    {
        /// <summary>
        /// Deletes an ODBC datasource
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public Response Execute(JobEngine.ActionSteps.IActionRequest inputRequest)
        {
            OdbcDatasourceRequest request = null;
            Response response = default;
            // Filled by DeleteDataSource through its out parameter; it stays null if the cast
            // fails before that call.
            List<string> errors = null;

            try
            {
                request = inputRequest.CastTo<OdbcDatasourceRequest>();

                OdbcDatasourceOperations.DeleteDataSource(request, out errors, CancellationToken.None);

                // Succeeded is set to true without inspecting errors, so any collected messages
                // travel only as attached info.
                response = new Response() { Succeeded = true }
                    .AppendInfo(errors)
                    .AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on deleting ODBC data source.");
            }

            return response;
        }
    }
}
