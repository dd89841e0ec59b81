/*
 * Carries the outcome of leaving a wizard step: whether the step redirected elsewhere, and the
 * response that step produced.
 */
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine.WizardEngine
{
    public class StepRedirectionInfo
    {
        public StepRedirectionInfo(bool stepWasRedirected, Response stepResponse)
        {
            StepWasRedirected = stepWasRedirected;
            StepResponse = stepResponse;
        }

        public bool StepWasRedirected { get; }
        public Response StepResponse { get; }
    }
}
