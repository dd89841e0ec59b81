/*
 * Negative integer codes, one per step, running consecutively from -100 to -106, so they never
 * overlap the positive error codes defined elsewhere in these files.
 */
namespace VelnoLin.Business.Provisioning
{
    /// <summary>
    /// This static class defines constant values.
    /// </summary>
    public static class FenterixBusinessProvisioningComponentCode
    {
        #region (Public) Constants

        public const int RetrieveServerPrerequisitesStep = -100;
        public const int MediaShareValidationStep = -101;
        public const int PopulateMediaShareStep = -102;
        public const int RetrieveClientPrerequisitesStep = -103;
        /// <summary>
        /// Unlike the others, this name carries no Step suffix.
        /// </summary>
        public const int MediaShare = -104;
        public const int RetrieveServerJobStep = -105;
        public const int RetrieveClientJobStep = -106;

        #endregion
    }
}
