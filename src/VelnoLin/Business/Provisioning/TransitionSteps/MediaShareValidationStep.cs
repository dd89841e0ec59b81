namespace VelnoLin.Business.Provisioning.TransitionSteps
{
	using System;

	using JobEngine;
	using JobEngine.TransitionSteps;
	using ProvisioningSteps;
	using Operations;
	using VelnoLin.Services.Core;
	using System.Threading;

	/// <summary>
	/// The media share validation step.
	/// </summary>
	public class MediaShareValidationStep : ITransitionStep
	{
		/// <summary>
		/// Executes step business operations and the end of the step produces transition responce.
		/// </summary>
		/// <param name="inputRequest">
		/// The input request.
		/// </param>
		/// <returns>
		/// The <see cref="IResponse"/>.
		/// </returns>
		public IResponse<TransitionResponseData> Execute(ITransitionRequest inputRequest)
		{
			MediaShareValidationRequest request = null;
			try
			{
				request = inputRequest.CastTo<MediaShareValidationRequest>();
				request.Assert();
                // Both flags are filled by Validate, because C# requires out parameters to be
                // assigned before the call returns.
                bool localCerecFolderFound, externalCerecFolderFound;

                MediaShareValidationOperations.Validate(request, out localCerecFolderFound, out externalCerecFolderFound, CancellationToken.None);

				// Reaching this point means Validate threw nothing, so success is fixed to true;
				// every failure leaves through the catch blocks.
				return new Response<MediaShareValidationResponseData>
				{
					Succeeded = true, // Error caught in exception handlers
					Result = new MediaShareValidationResponseData(request)
					{
						IsValid = true,
						CerecFolderFound = localCerecFolderFound | externalCerecFolderFound
					}
				}.AppendInfo(request);
            }
			catch(MediaShareValidationException ex)
			{
				// Keeps the descriptor raised by the validation, so the caller sees the specific
				// cause instead of the generic code.
				return Response<MediaShareValidationResponseData>.CreateErrorResponse(request, ex.ErrorDescriptor, ex.Message);
			}
			catch(Exception ex)
			{
				// Any unexpected exception is reported under descriptor -101 with the generic
				// message.
				return Response<MediaShareValidationResponseData>.CreateErrorResponse(ex, request, ErrorDescriptor.ExceptionDescriptor(FenterixBusinessProvisioningComponentCode.MediaShareValidationStep), "Error on validating media share.");
			}
        }
	}
}
