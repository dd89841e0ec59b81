/*
 * Casts an action request to a concrete request type after asserting that it is non-null.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    public static class IActionRequestExtensions
    {
        public static T CastTo<T>(this IActionRequest request) where T : ActionSteps.IActionRequest
        {
            Assertion.NotNull(request, () => request);
            // The type check is made before the cast.
            Assertion.TypeIs<T>(request);

            return (T)request;
        }
    }
}
