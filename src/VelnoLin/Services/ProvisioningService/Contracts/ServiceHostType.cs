namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines a service host type.
    /// </summary>
    [DataContract]
    public enum ServiceHostType
    {
        /// <summary>
        /// Indicates that the service host is Windows service.
        /// </summary>
        [EnumMember]
        WindowsService,

        /// <summary>
        /// Indicates that the service host is IIS.
        /// </summary>
        [EnumMember]
        Iis
    }
}
