namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines the job status.
    /// </summary>
    [DataContract]
    public enum JobStatus
    {
        /// <summary>
        ///     Indicates that the job waits for some other to turn it to the 'Started' state so that it itself
        ///     can start in the first place.
        ///     <para>
        ///         A job may get itself revoked that means the action is in fact not carried out even if the configuration
        ///         says otherwise.
        ///     </para>
        /// </summary>
        [EnumMember]
        Waiting = 1,

        /// <summary>
        ///     Indicates that the job has started but not yet restored to one of other statuses.
        /// </summary>
        [EnumMember]
        Started = 2,

        /// <summary>
        ///     Indicates that the job fails.
        /// </summary>
        [EnumMember]
        DoneWithErrors = 3,

        /// <summary>
        ///     Indicates that the job finished with success.
        /// </summary>
        [EnumMember]
        SuccessfullyDone = 4,

        /// <summary>
        ///     Indicates that the job has been cancelled.
        /// </summary>
        [EnumMember]
        Cancelled = 5
    }
}
