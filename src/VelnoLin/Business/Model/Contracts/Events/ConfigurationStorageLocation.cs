namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Unknown comes last, so it is not the default value 0; a new value of this enum is Global.
    /// </summary>
    public enum ConfigurationStorageLocation
    {
        Global,
        StationSpecific,
        User,
        Unknown,

        /// <summary>
        /// The further storage kinds that configuration change notifications carry.
        /// </summary>
        Station,
        Site,
        Device,
        UserProfile,
        WoundCall,
        Other
    }
}
