/*
 * Casts a transition request to a concrete transition request type after asserting that it is
 * non-null and of that type.
 */
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    public static class ITransitionRequestExtensions
    {
        public static T CastTo<T>(this ITransitionRequest request) where T : ITransitionRequest
        {
            Assertion.NotNull(request, () => request);
            Assertion.TypeIs<T>(request);

            return (T)request;
        }
    }
}
