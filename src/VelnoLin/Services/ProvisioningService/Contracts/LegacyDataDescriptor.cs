namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines legacy data.
    /// </summary>
    [DataContract]
    public class LegacyDataDescriptor
    {
        #region Properties

        /// <summary>
        /// Gets or sets the master data path.
        /// </summary>
        [DataMember]
        public string MasterDataPath { get; set; }

        /// <summary>
        /// Gets or sets the master station.
        /// </summary>
        [DataMember]
        public string MasterStation { get; set; }

        #endregion
    }
}
