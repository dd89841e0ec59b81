/*
 * Transition response that adds an IsValid flag, settable after construction. The base constructor
 * still asserts the request.
 */
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    public class ValidationResponseData : TransitionResponseData
    {
        public ValidationResponseData(TransitionRequest request) : base(request)
        {
        }

        public bool IsValid { get; set; }
    }
}
