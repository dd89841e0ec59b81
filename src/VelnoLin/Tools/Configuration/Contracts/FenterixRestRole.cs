namespace VelnoLin.Tools.Configuration.Contracts
{
    // FenterixRestRoles stands in the namespace FenterixRestRole, which its users import.
    namespace FenterixRestRole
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
            Client = 1,

            /// <summary>
            /// The endpoint is provided to the clients by this machine
            /// </summary>
            Server = 2
        }
    }
}
