/*
 * Wraps the single destination directory for a legacy folder restore step as an
 * IRestoreLegacyFolder request. The directory is stored unchecked at construction, and the
 * matching LogMessageExtensions overload formats it for logs.
 */
namespace VelnoLin.Business.Provisioning.Requests {
    using Contracts;

    using Extensions;

    using JobEngine.ActionSteps;

    public class RestoreLegacyFolderRequest : IActionRequest, IRestoreLegacyFolder {
        private readonly string    _destinationDirectory;

        public RestoreLegacyFolderRequest(string destinationDirectory) {
            this._destinationDirectory = destinationDirectory;
        }

        public string DestinationDirectory => this._destinationDirectory;
        public string ToLogMessageInternal() {
            return LogMessageExtensions.ToLogMessageInternal((IRestoreLegacyFolder)this);
        }
    }
}
