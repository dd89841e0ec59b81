#region Using Directives

using VelnoLin.Business.PatientManagement.Contracts;

#endregion

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Defines the possible states a <see cref="Patients"/> instance can have.
    /// </summary>
    /// <remarks>
    /// The states are used to determine the next actions if a <see cref="IPatientImage"/> changes
    /// his load state.
    /// </remarks>
    internal enum PatientImageState
    {
        /// <summary>
        /// Explicit values keep each state's number fixed; Unloaded (0) is the enum's default
        /// value.
        /// </summary>
        Unloaded = 0,
        Loaded = 1,
        Modified = 2,
    }
}
