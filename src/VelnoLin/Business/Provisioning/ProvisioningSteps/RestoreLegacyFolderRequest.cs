/*
 * Holds the destination folder for the legacy folder restore step, shows it in the log line, and
 * checks it through an Assert extension.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class RestoreLegacyFolderRequest : IActionRequest, IRequest, IRestoreLegacyFolder
    {
        public RestoreLegacyFolderRequest(
            string destinationDirectory)
        {
            // The path is kept exactly as passed, with no normalization or trimming.
            this.DestinationDirectory = destinationDirectory;
        }

        public string DestinationDirectory { get; private set; }

        public string ToLogMessageInternal()
        {
            // A null destination appears as empty quotes here, because string interpolation
            // renders null as an empty string.
            return $"Destination directory: '{this.DestinationDirectory}'.";
        }
    }

    public static class RestoreLegacyFolderRequestExtensions
    {
        /// <summary>
        /// Only the path text is checked; the folder itself does not have to exist yet.
        /// </summary>
        public static void Assert(this RestoreLegacyFolderRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.DestinationDirectory, () => request.DestinationDirectory);
        }
    }
}
