using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// Defines the request that an action step executes. It is a service request, so a failed step
    /// can log it through <see cref="IRequest.ToLogMessageInternal"/>.
    /// </summary>
    public interface IActionRequest : IRequest
    {
    }
}
