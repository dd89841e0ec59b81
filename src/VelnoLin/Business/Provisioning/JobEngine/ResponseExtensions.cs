/*
 * Reads a service response's result and casts it to a specific transition response data type,
 * after asserting that the response and the result are non-null and that the type matches.
 */
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    public static class ResponseExtensions
    {
        public static TResponseData GetTransitionResponseData<TResponseData>(this IResponse<TransitionResponseData> response) where TResponseData : Business.Provisioning.JobEngine.TransitionSteps.TransitionResponseData
        {
            Assertion.NotNull(response, () => response);

            // The result is read once and reused for the checks and the cast.
            var result = response.GetResult();
            Assertion.NotNull(result, () => result);
            Assertion.TypeIs<TResponseData>(result);

            return (TResponseData)result;
        }
    }
}
