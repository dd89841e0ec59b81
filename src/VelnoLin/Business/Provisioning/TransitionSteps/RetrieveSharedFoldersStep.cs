/*
 * Lists the disk shares of a server as a provisioning transition step. It casts and checks the
 * incoming request, asks ShareHandler for the shares, and wraps them in a success response. It
 * returns an error response when ShareHandler reports a message or when any step throws.
 */
using VelnoLin.Business.Provisioning.Helper;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Services.Core;
using System;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class RetrieveSharedFoldersStep : ITransitionStep
    {
        public IResponse<TransitionResponseData> Execute(ITransitionRequest inputRequest)
        {
            // Declared outside the try so the catch block can attach it to the error response; it
            // stays null if the cast throws.
            RetrieveSharedFoldersRequest request = null;
            try
            {
                request = inputRequest.CastTo<RetrieveSharedFoldersRequest>();
                request.Assert();

                string message;
                CoreErrorDescriptor errorDescriptor;

                var data = new RetrieveSharedFoldersResponseData(request)
                {
                    SharedFolders = ShareHandler.ListDiskShares(request.ServerName, out message, out errorDescriptor)
                };

                // Success depends on the message alone: a null, empty or whitespace message gives
                // success whatever errorDescriptor holds, while any other text gives an error
                // response built from the converted descriptor.
                return string.IsNullOrWhiteSpace(message) ? new Response<RetrieveSharedFoldersResponseData>{Succeeded = true, Result = data} : Response<RetrieveSharedFoldersResponseData>.CreateErrorResponse(ErrorDescriptorConverter.Convert(errorDescriptor), message);
            }
            catch (Exception exception)
            {
                return Response<RetrieveSharedFoldersResponseData>.CreateErrorResponse(exception, request, "Error on retrieving shared folders.");
            }
        }
    }
}
