/*
 * Response data for the client uninstall prerequisites, adding nothing to its base and passing the
 * request straight through.
 */
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class RetrieveClientUninstallPrerequisitesResponseData : RetrieveClientPrerequisitesResponseData
    {
        public RetrieveClientUninstallPrerequisitesResponseData(TransitionRequest request) : base(request)
        {
        }
    }
}
