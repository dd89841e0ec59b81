/*
 * Populates the database as a job engine step by running the asynchronous populate operation
 * synchronously through a private wrapper and putting the returned strings into a successful
 * Response; any exception becomes an error response.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;
    using VelnoLin.Tools.Extensions;

    public class PopulateDatabaseStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            Requests.PopulateDatabaseRequest request = null;

            try
            {
                request = inputRequest.CastTo<Requests.PopulateDatabaseRequest>();
                // The returned strings are added with AppendInfo, so they appear as info entries
                // rather than going through AppendWarning.
                var warnings = AsyncExtensions.CallSynchronous<Requests.PopulateDatabaseRequest, IEnumerable<string>>(PopulateDatabaseAsync, request, CancellationToken.None);

                response = new Response { Succeeded = true }.AppendInfo(request).AppendInfo(warnings);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on populating database.");
            }

            return response;
        }

        /// <summary>
        /// Takes the interface rather than the concrete request, which the method group conversion
        /// in Execute accepts, and forwards the call unchanged so it fits the delegate shape given
        /// to CallSynchronous.
        /// </summary>
        private static Task<IEnumerable<string>> PopulateDatabaseAsync(IPopulateDatabase request, CancellationToken cancellationToken = default(CancellationToken))
        {
            return PopulateDatabaseOperations.PopulateDatabaseAsync(request, cancellationToken);
        }
    }
}
