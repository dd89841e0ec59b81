using System.Runtime.Serialization;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Defines the category of a "hint" in a response.
    /// </summary>
    [DataContract]
    public enum HintCategory
    {
        /// <summary>
        /// The hint is solely informational.
        /// </summary>
        [EnumMember]
        Info,

        /// <summary>
        /// The hint is a warning that may impact response completeness or correctness, but that is either non-fatal or a "best effort" attempt was made to overcome it.
        /// </summary>
        [EnumMember]
        Warning,

        /// <summary>
        /// The hint indicates non-success.
        /// </summary>
        [EnumMember]
        Error,

        /// <summary>
        /// The hint tells of a finding about the database server (its roles, accounts or port), as the server validation reports it.
        /// </summary>
        [EnumMember]
        DatabaseServer
    }
}
