/*
 * Holds the inputs a media share population step reads through IPopulateMediaShare. These are a
 * server setup source directory, the public and secure MediaShare values, a move blacklist for the
 * secure share, and station-specific configuration deployment descriptors.
 * PublicMediaShareWasLocatedOnRootOfDrive is the one writable member; the constructor leaves it
 * null for a caller to fill in later. No argument is validated.
 */
namespace VelnoLin.Business.Provisioning.Requests {
    using Contracts;

    using Extensions;

    using Infrastructure.Core.Credentials;

    using JobEngine.ActionSteps;

    using Model;

    using ProvisioningSteps;

    public class PopulateMediaShareRequest : IActionRequest, IPopulateMediaShare {
        private readonly UserCredentials    _impersonationUserCredentials;
        private readonly string    _serverSetupSourceDirectory;
        private readonly MediaShare    _publicMediaShare;
        private readonly MediaShare    _secureMediaShare;
        private readonly string[]    _secureMediaShareMoveBlackList;
        private readonly StationSpecificConfigurationDeploymentDescriptor[]    _stationSpecificConfigFileDeploymentDescriptors;
        private string    _publicMediaShareWasLocatedOnRootOfDrive;

        public PopulateMediaShareRequest(string    serverSetupSourceDirectory, MediaShare    publicMediaShare, MediaShare    secureMediaShare, string[]    secureMediaShareMoveBlackList, StationSpecificConfigurationDeploymentDescriptor[] stationSpecificConfigFileDeploymentDescriptors) {
            // The field is readonly and is only ever assigned null here, so
            // ImpersonationUserCredentials returns null for every instance of this request.
            this._impersonationUserCredentials = null;
            this._serverSetupSourceDirectory = serverSetupSourceDirectory;
            this._publicMediaShare = publicMediaShare;
            this._secureMediaShare = secureMediaShare;
            // The blacklist and descriptor arrays are kept by reference, so later edits the caller
            // makes to their elements are visible through the properties.
            this._secureMediaShareMoveBlackList = secureMediaShareMoveBlackList;
            this._stationSpecificConfigFileDeploymentDescriptors = stationSpecificConfigFileDeploymentDescriptors;
        }

        public UserCredentials ImpersonationUserCredentials => this._impersonationUserCredentials;

        public string ServerSetupSourceDirectory => this._serverSetupSourceDirectory;

        public MediaShare PublicMediaShare => this._publicMediaShare;

        public MediaShare SecureMediaShare => this._secureMediaShare;

        public string[] SecureMediaShareMoveBlackList => this._secureMediaShareMoveBlackList;

        public StationSpecificConfigurationDeploymentDescriptor[] StationSpecificConfigFileDeploymentDescriptors => this._stationSpecificConfigFileDeploymentDescriptors;

        public string    PublicMediaShareWasLocatedOnRootOfDrive {
            get => this._publicMediaShareWasLocatedOnRootOfDrive;
            set => this._publicMediaShareWasLocatedOnRootOfDrive = value;
        }
        public string ToLogMessageInternal() {
            // The cast makes the call bind to the IPopulateMediaShare overload of the log
            // formatter.
            return LogMessageExtensions.ToLogMessageInternal((IPopulateMediaShare)this);
        }
    }
}
