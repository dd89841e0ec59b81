namespace VelnoLin.Presentation.Provisioning
{
    /// <summary>
    /// Result of the environment verification.
    /// </summary>
    public class EnvironmentVerificationResult 
    {
        /// <summary>
        /// The fields are set only in the constructor, which keeps a result fixed once created.
        /// </summary>
        private readonly bool isValid;
        private readonly string localizedReason;
        /// <summary>
        /// Null is allowed and differs from false, so callers must not read a missing value as "no
        /// migration".
        /// </summary>
        private readonly bool? wasMigrationRequired;

        /// <summary>
        /// CTOR
        /// </summary>
        public EnvironmentVerificationResult(bool isValid, string localizedReason, bool? wasMigrationRequired = null)
        {
            this.isValid = isValid;
            this.localizedReason = localizedReason;
            this.wasMigrationRequired = wasMigrationRequired;
        }

        /// <summary>
        /// Is environment valid
        /// </summary>
        public bool IsValid { get { return isValid; } }


        /// <summary>
        /// Localized reason
        /// </summary>
        public string LocalizedReason { get { return localizedReason; } }


        /// <summary>
        /// Was migration required?
        /// </summary>
        public bool? WasMigrationRequired { get { return wasMigrationRequired; } }
    }
}
