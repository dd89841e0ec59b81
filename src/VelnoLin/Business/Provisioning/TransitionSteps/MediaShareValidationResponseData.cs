namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    using JobEngine;

	/// <summary>
	/// The media share response data.
	/// </summary>
	public class MediaShareValidationResponseData : ValidationResponseData
	{
        /// <summary>
        /// Stays false unless a caller sets it; the validation step sets it from both folder
        /// lookups.
        /// </summary>
        bool cerecFolderFound;
        #region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MediaShareValidationResponseData"/> class.
		/// </summary>
		/// <param name="request">
		/// The request.
		/// </param>
		public MediaShareValidationResponseData(JobEngine.TransitionSteps.TransitionRequest request)
			: base(request)
		{
		}
		#endregion

		/// <summary>
		/// Gets or sets a value indicating whether cerec folder found.
		/// </summary>
		public bool CerecFolderFound
        {
            get { return cerecFolderFound; }
            set { cerecFolderFound = value; }
        }
	}
}
