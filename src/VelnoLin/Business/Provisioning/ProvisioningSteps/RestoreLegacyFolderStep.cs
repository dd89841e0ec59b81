/*
 * Restores a legacy folder as one job step. It casts the request, prepares a success response
 * holding the request info, runs the restore and appends any info strings the restore returns. Any
 * exception replaces the prepared response with an error response.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class RestoreLegacyFolderStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            RestoreLegacyFolderRequest? request = null;
            Response? response = null;

            try
            {
                request = inputRequest.CastTo<RestoreLegacyFolderRequest>();
                // The response is created before the restore so that returned infos can be
                // appended to it; if the restore throws, the catch overwrites it.
                response = new Response { Succeeded = true }.AppendInfo(request);

                RestoreLegacyFolderOperations.RestoreLegacyFolder(request, out List<string>? infos, System.Threading.CancellationToken.None);

                // A null or empty infos list leaves the response unchanged.
                if (infos?.Count > 0) response.AppendInfo(infos);
            }
            catch (Exception e)
                {response = Response.CreateErrorResponse(e, request, "Error on restoring legacy folder.");}

            return response;
        }
    }
}
