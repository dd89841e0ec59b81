/*
 * Validates a server-prerequisites request: the shared transition checks run first, then every
 * field this step relies on must be set, with strings requiring non-whitespace text and ids
 * requiring a non-empty Guid.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary class="technote">
    /// <para> Extensions for retrieve server prerequisites request.</para>
    /// </summary>
    public static class RetrieveServerPrerequisitesRequestExtensions
    {
        /// <summary class="technote">Assert.</summary>
        /// <param name="request">Request.</param>
        public static void Assert(this RetrieveServerPrerequisitesRequest request)
        {
            // The null check comes first because every later line reads members of the request.
            Assertion.NotNull(request, () => request);

            // Called as a plain static method to apply the base transition request rules.
            TransitionRequestExtensions.Assert(request);

            Assertion.NotNullOrWhiteSpace(request.DataServicesRootUrl, () => request.DataServicesRootUrl);
            // A Guid field that was never assigned holds Guid.Empty, so this catches a missing id.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
            // Only presence is checked here, not the version's value.
            Assertion.NotNull(request.CurrentS4Version, () => request.CurrentS4Version);
            Assertion.NotNullOrWhiteSpace(request.InstallLocation, () => request.InstallLocation);
            Assertion.NotNull(request.ProbingDatabaseDescriptor, () => request.ProbingDatabaseDescriptor);
            Assertion.NotNullOrWhiteSpace(request.ServiceName, () => request.ServiceName);
            Assertion.NotNullOrWhiteSpace(request.XgDatabaseUser, () => request.XgDatabaseUser);
            Assertion.NotNullOrWhiteSpace(request.XgDatabasePassword, () => request.XgDatabasePassword);
        }
    }
}
