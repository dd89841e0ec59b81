namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines a SQL server authentication mode.
    /// </summary>
    [DataContract]
    public enum SqlServerAuthenticationMode
    {
        /// <summary>
        ///     Indicates the SQL server mode is mixed mode.
        /// </summary>
        /// <remarks>
        ///     This is less desireable since it enables username and password to be used.
        /// </remarks>
        [EnumMember]
        MixedMode = 0,

        /// <summary>
        ///     Indicates the SQL server mode is windows authentication.
        /// </summary>
        /// <remarks>
        ///     This is more desireable since it only enables integrated security to be used.
        /// </remarks>
        [EnumMember]
        WindowsAuthentication = 1
    }
}
