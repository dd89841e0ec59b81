namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines a target type.
    /// </summary>
    [DataContract]
    public enum TargetType
    {
        /// <summary>
        ///     Indicates that the target is a server.
        /// </summary>
        [EnumMember]
        Server = 0,

        /// <summary>
        ///     Indicates that the target is a client.
        /// </summary>
        [EnumMember]
        Client = 1
    }
}
