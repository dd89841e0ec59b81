namespace VelnoLin.Business.Provisioning.TransitionSteps
{
	using JobEngine.TransitionSteps;
	using Model;
    using VelnoLin.Business.Provisioning.Contracts;
	using VelnoLin.Business.Provisioning.Extensions;
	using StateData;
	using WizardEngine;

	/// <summary>
	/// The media share validation request.
	/// </summary>
	public class MediaShareValidationRequest : TransitionRequest, IMediaShareValidation
    {
		/// <summary>
		/// Backing fields for the public properties below; the constructor stores its arguments
		/// through those properties.
		/// </summary>
		private MediaShareValidationRequestItem mediaShare;
		private MediaShareValidationRequestItem secureMediaShare;
        private MediaShareFolderValidationInfo mediaShareFolderValidationInfo;

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MediaShareValidationRequest"/> class.
		/// </summary>
		/// <param name="stateData">-
		/// State data.
		/// </param>
		/// <param name="stepDescriptor">
		/// The step Descriptor.
		/// </param>
		/// <param name="mediaShare">
		/// The media share.
		/// </param>
		/// <param name="secureMediaShare">
		/// The secure media share.
		/// </param>
		public MediaShareValidationRequest(IStateData stateData, WizardStepDescriptor stepDescriptor, MediaShareValidationRequestItem mediaShare, MediaShareValidationRequestItem secureMediaShare, MediaShareFolderValidationInfo mediaShareFolderValidationInfo)
			: base(stateData, stepDescriptor)
        {
            this.MediaShare = mediaShare;
            this.SecureMediaShare = secureMediaShare;

            // The folder validation info is stored as given; the constructor does no null check.
            this.MediaShareFolderValidationInfo = mediaShareFolderValidationInfo;
        }
		#endregion

		#region Public Properties
        /// <summary>
        /// Gets or sets the media share.
        /// </summary>
        public MediaShareValidationRequestItem MediaShare
        {
            get { return mediaShare; }
            set { mediaShare = value; }
        }

		/// <summary>
		/// Gets or sets the secure media share.
		/// </summary>
		public MediaShareValidationRequestItem SecureMediaShare
        {
            get { return secureMediaShare; }
            set { secureMediaShare = value; }
        }

        /// <summary>
        /// Gets or sets the cerec Folder Validation Info.
        /// </summary>
        public MediaShareFolderValidationInfo MediaShareFolderValidationInfo 
        {
            get { return mediaShareFolderValidationInfo; }
            set { mediaShareFolderValidationInfo = value; }
        }

        #endregion

        /// <summary>
        /// Gets log message for request.
        /// </summary>
        /// <returns>Returns log message as string.</returns>
        public override string ToLogMessageInternal()
        {
            // Casting to the interface picks the extension overload written for
            // IMediaShareValidation, so all media share requests share one log format.
            return LogMessageExtensions.ToLogMessageInternal((IMediaShareValidation)this);
        }

    }
}
