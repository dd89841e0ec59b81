using System;
using Evvovik.Api.AppServices.V3.Types.Patient;
using Evvovik.Api.AppServices.V3.Types.UsersAndRoles;

namespace Evvovik.Api.AppServices.V3.Types.Order
{
    /// <summary>
    /// Full order state as returned, including patient, media type and assigned staff.
    /// </summary>
    public class OrderInfo
    {
        public Guid Id { get; set; }

        public string RequestingStation { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public PatientInfo Patient { get; set; }

        /// <summary>
        /// LogicalName of this descriptor matches the name used on create and update.
        /// </summary>
        public Evvovik.Api.AppServices.V3.Types.Media.DescriptorInfo OrderMediaType { get; set; }

        public OrderState State { get; set; }

        public long ExternalOrderId { get; set; }

        public string ExternalAccessionNumber { get; set; }

        public UserInfo IndicatingDoctor { get; set; }

        public UserInfo RadiologyTech { get; set; }

        /// <summary>
        /// Region codes as plain strings; may be empty.
        /// </summary>
        public string[] AnatomicRegions { get; set; }

        public string Reason { get; set; }
    }
}
