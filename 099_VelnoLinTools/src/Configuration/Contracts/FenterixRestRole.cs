namespace VelnoLin.Tools.Configuration.Contracts
{
    /// <summary>
    /// FenterixRestRoles is nested inside this class, so code outside it must refer to it as
    /// FenterixRestRole.FenterixRestRoles.
    /// </summary>
    public class FenterixRestRole
    {
        /// <summary>
        /// Available roles when using a Rest context.
        /// </summary>
        public enum FenterixRestRoles
        {
            /// <summary>
            /// The endpoint is not used by any client
            /// </summary>
            Standalone = 0,

            /// <summary>
            /// The endpoint is used and called by a client
            /// </summary>
            Client = 1
        }
    }
}
