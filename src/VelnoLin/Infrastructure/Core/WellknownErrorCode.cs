using System;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Success is zero, matching the usual process convention that zero means no error; any other
    /// value signals a failure.
    /// </summary>
    public static class WellknownErrorCode
    {
        #region Constants and Enums

        ///<summary> 
        /// Wellknown error code which indicated the successful processing</summary>
        public const int Success = 0;

        ///<summary> 
        /// An exception occurred</summary>
        public const int Exception = 100;
        #endregion
    }
}
