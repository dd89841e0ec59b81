/*
 * Assert checks the response data and, through Request, the wrapped request's fields. CastTo
 * asserts non-null and that the runtime type is T before downcasting, for example to
 * ValidationResponseData.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    public static class TransitionResponseDataExtensions
    {
        public static void Assert(this TransitionResponseData responseData)
        {
            Assertion.NotNull(responseData, () => responseData);
            responseData.Request.Assert();
        }

        public static T CastTo<T>(this TransitionResponseData responseData) where T : TransitionResponseData
        {
            Assertion.NotNull(responseData, () => responseData);
            Assertion.TypeIs<T>(responseData);
            return (T)responseData;
        }
    }
}
