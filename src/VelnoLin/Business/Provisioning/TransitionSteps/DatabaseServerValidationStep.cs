/*
 * Runs database server validation as a transition step: the request is cast and asserted,
 * validated, and its hints and result data become the response. Exceptions are caught and returned
 * as failed responses.
 */
namespace VelnoLin.Business.Provisioning.TransitionSteps
{
	using System;
	using System.Linq;
	using JobEngine;
	using JobEngine.TransitionSteps;
	using ProvisioningSteps;
	using Operations;
	using VelnoLin.Services.Core;
	using System.Threading;

	/// <summary>
	/// The database server validation step.
	/// </summary>
	public class DatabaseServerValidationStep:ITransitionStep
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
		public IResponse<TransitionResponseData> Execute(JobEngine.TransitionSteps.ITransitionRequest inputRequest)
		{
			// Declared outside the try so the general catch can pass it to the error response; it
			// stays null if the cast throws.
			DatabaseServerValidationRequest request = null;
			try
			{
				request = inputRequest.CastTo<DatabaseServerValidationRequest>();
				request.Assert();

				var hints = new System.Collections.Generic.List<VelnoLin.Services.Core.Hint>();

				DatabaseServerValidationResponseData responseData;
				DatabaseServerValidationOperations.ValidateDatabaseServer(request, out hints, out responseData, CancellationToken.None);

				// Any warning hint fails the step, while an empty hint list succeeds, because All
				// returns true on no elements.
				return new Response<DatabaseServerValidationResponseData>
				{
					Succeeded = hints.All(hint => hint.Category != HintCategory.Warning),
					Result = responseData
				}.AppendHint(hints);
			}
			catch(DatabaseServerValidationException ex)
			{
				// Keeps the exception's response data as the result and adds two error messages.
				return new Response<DatabaseServerValidationResponseData>
				{
					Succeeded = false,
					Result = ex.ResponseData
				}.AppendError("Error on validating database server.").AppendError(ex.Message);
			}
			catch(Exception ex)
			{
				return Response<DatabaseServerValidationResponseData>.CreateErrorResponse(ex, request, "Error on checking integrated security availability.");
			}
		}
	}
}
