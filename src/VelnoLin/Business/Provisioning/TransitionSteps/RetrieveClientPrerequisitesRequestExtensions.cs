namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    using VelnoLin.Infrastructure.Core.Assertions;
    using Validators;

    /// <summary>
    /// Validation helpers for RetrieveClientPrerequisitesRequest.
    /// </summary>
    public static class RetrieveClientPrerequisitesRequestExtensions
    {
        /// <summary>
        /// Runs all assertions on current instance.
        /// </summary>
        /// <remarks>
        /// No operation if validation is disabled.
        /// </remarks>
        public static void Assert(this RetrieveClientPrerequisitesRequest request)
        {
            // Runs first so the Guid checks below never dereference a null request.
            Assertion.NotNull(request, () => request);
            // Guid.Empty is rejected for both ids; only then are the client configuration checks
            // run.
            Assertion.IsTrue(request.PackageId != System.Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != System.Guid.Empty, "Version id must not be empty guid.");

            AdjustClientConfigurationFilesValidation.Assert(request);
        }
    }
}
