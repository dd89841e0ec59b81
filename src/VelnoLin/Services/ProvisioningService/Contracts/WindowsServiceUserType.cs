namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines a service user type.
    /// </summary>
    [DataContract]
    public enum WindowsServiceUserType
    {
        /// <summary>
        /// Indicates it is a local user.
        /// </summary>
        [EnumMember]
        Local,

        /// <summary>
        /// Indicates it is a domain user.
        /// </summary>
        [EnumMember]
        Domain
    }
}
