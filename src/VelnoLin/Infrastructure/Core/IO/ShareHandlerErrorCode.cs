using System.Security.Principal;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Error codes for share handling; value one overlaps other components' codes.
    /// </summary>
    public static class ShareHandlerErrorCode
    {
        #region Constants and Enums

        /// <summary>
        ///     Error where there are no shares available on the server.
        /// </summary>
        public const int NoAccesableSharesFound = 1;

        #endregion
    }
}
