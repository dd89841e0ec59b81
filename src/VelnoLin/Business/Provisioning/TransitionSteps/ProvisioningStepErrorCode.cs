namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Error codes of the server prerequisites step.
    /// </summary>
    public static class ProvisioningStepErrorCode
    {
        /// <summary>
        /// The stored server provisioning job lacks a value that the installation needs.
        /// </summary>
        public const int ErrorServerPrerequisitesJobDataInvalid = 1;

        /// <summary>
        /// An exception or a registry failure while the server prerequisites were retrieved.
        /// </summary>
        public const int ExceptionServerPrerequisites = 2;

        /// <summary>
        /// The installed XG version could not be determined.
        /// </summary>
        public const int ErrorServerPrerequisitesDetermineXgVersion = 3;

        /// <summary>
        /// The installed SIDEXIS 4 version could not be determined.
        /// </summary>
        public const int ErrorServerPrerequisitesDetermineS4Version = 4;
    }
}
