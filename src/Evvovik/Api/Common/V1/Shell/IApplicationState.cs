using Evvovik.Api.Common.V1.DomainModel;

namespace Evvovik.Api.Common.V1.Shell
{
    /// <summary>
    /// Object responsible for providing insights into the current application state
    /// </summary>
    public interface IApplicationState
    {
        /// <summary>
        /// Returns the currently loaded patient
        /// </summary>
        IPatientSummary TryGetCurrentPatient();
    }
}
