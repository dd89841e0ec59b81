/*
 * Describes one order: id, requesting station, creation time, patient, media type, state, external
 * order id and accession number, indicating doctor, radiology tech, regions, reason, and execution
 * and scan modes. Unlike the create and update types, ExecutionMode here is not nullable, so it
 * always holds a value.
 */
using System;
using Evvovik.Api.AppServices.V5.Types.UsersAndRoles;

namespace Evvovik.Api.AppServices.V5.Types.Order
{
    public class OrderInfo
    {
        public Guid Id { get; set; }

        public string RequestingStation { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public OrderPatientInfo Patient { get; set; }

        public Evvovik.Api.AppServices.V5.Types.Media.DescriptorInfo OrderMediaType { get; set; }

        public OrderState State { get; set; }

        public long ExternalOrderId { get; set; }

        public string ExternalAccessionNumber { get; set; }

        public UserInfo IndicatingDoctor { get; set; }

        public UserInfo RadiologyTech { get; set; }

        public string[] AnatomicRegions { get; set; }

        public string Reason { get; set; }

        public OrderExecutionMode ExecutionMode { get; set; }

        public ScanMode ScanMode { get; set; }
    }
}
