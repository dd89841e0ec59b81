namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    ///     Defines an environment descriptor.
    /// </summary>
    [DataContract]
    public class EnvironmentDescriptor
    {
        #region Properties

        /// <summary>
        ///     Gets or sets the database descriptor.
        /// </summary>
        [DataMember]
        public DatabaseDescriptor DatabaseDescriptor { get; set; }

        /// <summary>
        ///     Gets or sets the host machine name.
        /// </summary>
        [DataMember]
        public string HostMachineName { get; set; }

        /// <summary>
        ///     Gets or sets the host assembly name.
        /// </summary>
        [DataMember]
        public string HostAssemblyName { get; set; }

        #endregion
    }
}
