/*
 * Casts the request and returns a success Response carrying its info. It calls no operation, so an
 * error Response comes only from an exception thrown by the cast or by AppendInfo.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class PersistMigrationStatusStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response = null;
            // This stays null if the cast throws, and the error response is then built without
            // request details.
            PersistMigrationStatusRequest request = null;

            try
            {
                request = inputRequest.CastTo<PersistMigrationStatusRequest>();

                response = new Response { Succeeded = true };
                // Reassignment is needed because the returned Response comes from AppendInfo.
                response = response.AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on persisting migration status.");
            }
            return response;
        }
    }
}
