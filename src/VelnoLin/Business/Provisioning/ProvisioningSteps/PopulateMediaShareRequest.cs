/*
 * Names a source and a destination directory for filling a media share, along with a pdata path.
 * Assert requires the two directories to be non-blank but does not check that they exist, and it
 * does not check PdataPath at all.
 */
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class PopulateMediaShareRequest : IActionRequest, IRequest
    {
        public PopulateMediaShareRequest(string sourceDirectory, string destinationDirectory, string pDataPath)
        {
            this.SourceDirectory = sourceDirectory;
            this.DestinationDirectory = destinationDirectory;
            PdataPath = pDataPath;
        }

        public string DestinationDirectory { get; private set; }

        public string SourceDirectory { get; private set; }

        public string PdataPath { get; private set; }

        public string ToLogMessageInternal()
        {
            // All three paths are quoted, so an empty value shows as '' in the log.
            return $"Destination directory: '{this.DestinationDirectory}'. Source directory: '{this.SourceDirectory}'. Pdata path: '{this.PdataPath}'.";
        }
    }

    public static class PopulateMediaShareRequestExtensions
    {
        public static void Assert(this PopulateMediaShareRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.DestinationDirectory, () => request.DestinationDirectory);
            // Only blankness is tested; a source folder that does not exist passes this check.
            Assertion.NotNullOrWhiteSpace(request.SourceDirectory, () => request.SourceDirectory);
        }
    }
}
