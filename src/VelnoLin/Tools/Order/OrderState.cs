using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Tools.Order
{
    /// <summary>
    /// OrderState ...
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [DataContract]
    public enum OrderState
    {
        /// <summary>
        /// Scheduled
        /// </summary>
        [EnumMember]
        Scheduled = 4,

        /// <summary>
        /// Accepted
        /// </summary>
        [EnumMember]
        Accepted = 8,

        /// <summary>
        /// InProgress
        /// </summary>
        [EnumMember]
        InProgress = 16,

        /// <summary>
        /// Completed
        /// </summary>
        [EnumMember]
        Completed = 128,

        /// <summary>
        /// RetakeResume
        /// </summary>
        [EnumMember]
        RetakeResume = 256,

        /// <summary>
        /// Approved: a completed order that has been approved.
        /// </summary>
        [EnumMember]
        Approved = 512,

        /// <summary>
        /// None: no state; the order event bridge starts from it when it maps the flags of a notified state.
        /// </summary>
        None = 0,

        /// <summary>
        /// Cancelled
        /// </summary>
        [EnumMember]
        Cancelled = 32,

        /// <summary>
        /// Deactivated
        /// </summary>
        [EnumMember]
        Deactivated = 64,

        /// <summary>
        /// Modified
        /// </summary>
        [EnumMember]
        Modified = 1024
    }
    
    /// <summary>
    /// ScanMode ...
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [DataContract]
    public enum ScanMode
    {
        /// <summary>
        /// dostandard
        /// </summary>
        [EnumMember]
        dostandard,

        /// <summary>
        /// dooem
        /// </summary>
        [EnumMember]
        dooem,

        /// <summary>
        /// doservice
        /// </summary>
        [EnumMember]
        doservice,

        /// <summary>
        /// doaccept
        /// </summary>
        [EnumMember]
        doaccept,

        /// <summary>
        /// doconst
        /// </summary>
        [EnumMember]
        doconst,
        
        /// <summary>
        /// dotemplate
        /// </summary>
        [EnumMember]
        dotemplate,

        /// <summary>
        /// An order of the worklist server (WLS)
        /// </summary>
        [EnumMember]
        Wls,

        /// <summary>
        /// An order whose media a client of the app services imports (the network device client tells the
        /// other clients when they have arrived)
        /// </summary>
        [EnumMember]
        ApiImport,

        /// <summary>
        /// An order for media that the office information system (OIS) generated, as a view box of a viewset
        /// </summary>
        [EnumMember]
        ByOisGeneratedMedia
    }
}
