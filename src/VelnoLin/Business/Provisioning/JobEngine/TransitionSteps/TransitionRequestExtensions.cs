/*
 * The Assert extension checks that a TransitionRequest, its StateData and its WizardStep are
 * non-null, in that order.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    public static class TransitionRequestExtensions
    {
        public static void Assert(this TransitionRequest request)
        {
            // Extension methods can be called on a null reference, so this check is still reached.
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.StateData, () => request.StateData);
            Assertion.NotNull(request.WizardStep, () => request.WizardStep);
        }
    }
}
