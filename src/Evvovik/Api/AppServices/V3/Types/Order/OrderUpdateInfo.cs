using System;

namespace Evvovik.Api.AppServices.V3.Types.Order
{
    /// <summary>
    /// Partial order update; null or empty members are meant to be left unchanged.
    /// </summary>
    public class OrderUpdateInfo
    {
        public OrderUpdateInfo() {}

        /// <summary>
        /// Guid parameters default to Guid.Empty, which here stands for no assigned person.
        /// </summary>
        public OrderUpdateInfo(OrderPatientSnapshot patient = null, string descriptorLogicalName = null, string reason = null,
            string requestingStation = null, Guid indicatingDoctorId = new Guid(), Guid radiologyTechId = new Guid())
        {
            Patient = patient;
            DescriptorLogicalName = descriptorLogicalName;
            Reason = reason;
            RequestingStation = requestingStation;
            IndicatingDoctorId = indicatingDoctorId;
            RadiologyTechId = radiologyTechId;
        }

        public OrderPatientSnapshot Patient { get; set; }

        public string DescriptorLogicalName { get; set; }

        public string Reason { get; set; }

        public string RequestingStation { get; set; }

        public Guid IndicatingDoctorId { get; set; }

        public Guid RadiologyTechId { get; set; }
    }
}
