using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// Defines an action step.
    /// </summary>
    public interface IActionStep
    {
        /// <summary>
        /// Executes the specified request.
        /// This could be a wizard command execution, database queries which do not provide data,
        /// a provisioning step and more.
        /// The response reflects the execution state.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Response.</returns>
        Response Execute(IActionRequest request);
    }
}
