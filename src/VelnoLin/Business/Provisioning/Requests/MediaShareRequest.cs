/*
 * Holds the settings a media share setup step reads through ISetupMediaShareCommand. These are the
 * credentials to impersonate, the public and secure share items, the folders the secure share must
 * contain, and separate millisecond timeouts for checking, creating and deleting a share.
 * Everything is fixed at construction except PublicMediaShareWasLocatedOnRootOfDrive, which a
 * caller can write afterwards. No argument is validated, so null arguments and zero or negative
 * timeouts pass through unchanged.
 */
namespace VelnoLin.Business.Provisioning.Requests {
    using System.Collections.Generic;
    using Infrastructure.Core.Credentials;

    using Contracts;

    using Extensions;

    using JobEngine.ActionSteps;

    using Model;

    public class MediaShareRequest : IActionRequest, ISetupMediaShareCommand {
        private readonly UserCredentials    _impersonationUserCredentials;
        private readonly SetupMediaShareItem    _setupMediaShareInfo;
        /// <summary>
        /// The constructor does not set this, so it reads null until a caller assigns it through
        /// the property setter.
        /// </summary>
        private string    _publicMediaShareWasLocatedOnRootOfDrive;
        private readonly SetupMediaShareItem    _secureSetupMediaShareInfo;
        private readonly ICollection<string>    _secureShareMandatoryFolderList;
        private readonly int    _shareCheckTimeOutInMs;
        private readonly int    _shareCreateTimeOutInMs;
        private readonly int    _shareDeleteTimeOutInMs;

        public MediaShareRequest(UserCredentials impersonationUserCredentials, SetupMediaShareItem setupMediaShareInfo, SetupMediaShareItem secureSetupMediaShareInfo, ICollection<string> secureShareMandatoryFolderList,
                                 int shareCheckTimeOutInMs, int shareCreateTimeOutInMs, int shareDeleteTimeOutInMs) {
            this._impersonationUserCredentials = impersonationUserCredentials;
            this._setupMediaShareInfo          = setupMediaShareInfo;
            this._secureSetupMediaShareInfo    = secureSetupMediaShareInfo;
            // Stored by reference, so folders the caller later adds to or removes from this
            // collection show through SecureShareMandatoryFolderList.
            this._secureShareMandatoryFolderList = secureShareMandatoryFolderList;
            this._shareCheckTimeOutInMs        = shareCheckTimeOutInMs;
            this._shareCreateTimeOutInMs       = shareCreateTimeOutInMs;
            this._shareDeleteTimeOutInMs       = shareDeleteTimeOutInMs;
        }

        public UserCredentials ImpersonationUserCredentials => this._impersonationUserCredentials;

        public SetupMediaShareItem SetupMediaShareInfo => this._setupMediaShareInfo;

        public string    PublicMediaShareWasLocatedOnRootOfDrive {
            get => this._publicMediaShareWasLocatedOnRootOfDrive;
            set => this._publicMediaShareWasLocatedOnRootOfDrive = value;
        }

        public SetupMediaShareItem SetupSecureMediaShareInfo => this._secureSetupMediaShareInfo;

        public ICollection<string>    SecureShareMandatoryFolderList => this._secureShareMandatoryFolderList;

        public int ShareCheckTimeOutInMs => this._shareCheckTimeOutInMs;

        public int ShareCreateTimeOutInMs => this._shareCreateTimeOutInMs;

        public int ShareDeleteTimeOutInMs => this._shareDeleteTimeOutInMs;
        public string ToLogMessageInternal() {
            // The cast makes the call bind to the ISetupMediaShareCommand overload of the log
            // formatter.
            return LogMessageExtensions.ToLogMessageInternal((ISetupMediaShareCommand)this);
        }
    }
}
