namespace Evvovik.SidexisXGStub.RenbeDex
{
	/// <summary>
	/// Provides string representations for various application states.
	/// </summary>
    public static class NGDeviceStates
	{
	    /// <summary>Indicates that the application is running in a normal state.</summary>
        public const string Ok		= "OK";
        
        /// <summary>Indicates that the application is busy.</summary>
        public const string Busy	= "BUSY";
        
        /// <summary>
        /// Indicates that the application is in the rescue state. Only commonly used rescue 
        /// commands are accepted.
        /// </summary>
        public const string Rescue	= "RESCUE";
        
        /// <summary>Indicates that an unspecified error occured.</summary>
        public const string Error	= "ERROR";
        
        /// <summary>Indicates that the application state could not be determined.</summary>
        public const string Unknown	= "UNKNOWN";
    }
}
