namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines a job type.
    /// </summary>
    [DataContract]
    public enum JobType
    {
        /// <summary>
        ///     Indicates that the job is initial.
        /// </summary>
        [EnumMember]
        Initial
    }
}
