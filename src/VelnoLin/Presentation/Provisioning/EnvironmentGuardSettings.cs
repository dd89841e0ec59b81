namespace VelnoLin.Presentation.Provisioning
{
    /// <summary>
    /// Settings for EnvironmentGuard. Available only to application that uses EnvironmentGuard.
    /// </summary>
    public class EnvironmentGuardSettings
    {
        /// <summary>
        /// Title of the application.
        /// </summary>
        public string ApplicationTitle 
        {
            // The getter is internal, so outside code can set the title but only this assembly can
            // read it back.
            internal get; 
            set; 
        }

        /// <summary>
        /// Is in silent mode?
        /// </summary>
        public bool IsInSilentMode { get; set; }

        /// <summary>
        /// Is in provisioning mode?
        /// </summary>
        public bool IsInProvisioningMode { get; set; }

        /// <summary>
        /// Do not stop on verification errors.
        /// </summary>
        public bool DoLaxCheck { get; set; }
    }
}
