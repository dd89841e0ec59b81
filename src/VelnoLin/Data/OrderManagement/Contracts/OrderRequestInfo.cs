using VelnoLin.Tools.Order;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelnoLin.Data.OrderManagement.Contracts
{
    /// <summary>
    ///     Contains all nescesary information that can be used as a filter when the list of order is requested from
    ///     the server.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OrderRequestInfo
    {
        /// <summary>
        /// Together with the members below, this forms a serialized wire contract; renaming or
        /// removing one breaks clients built against the old shape.
        /// </summary>
        [DataMember]
        public int PatientId { get; set; }

        [DataMember]
        public IList<OrderState> OrderStates { get; set; }

        [DataMember]
        public String RequestingStation { get; set; }

        [DataMember]
        public Boolean IncludeOutdated { get; set; }

        [DataMember]
        public Boolean IncludeChildren { get; set; }
    }
}
