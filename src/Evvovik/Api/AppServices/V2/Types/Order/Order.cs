/*
 * Shapes the order API data. OrderCreateInfo asks for a new order for a patient and descriptor,
 * and OrderInfo returns a full order with its PatientInfo, DescriptorInfo and OrderState.
 * OrderUpdateInfo carries optional changes, including an OrderPatientSnapshot of patient details.
 */
using System;
using Evvovik.Api.AppServices.V2.Types.Patient;
using Evvovik.Api.AppServices.V2.Types.Media;

namespace Evvovik.Api.AppServices.V2.Types.Order
{
    public class OrderCreateInfo
    {
        public Guid PatientId { get; set; }
        /// <summary>
        /// A plain string, not checked here against DescriptorLogicalNames.
        /// </summary>
        public string DescriptorLogicalName  { get; set; }
    }

    public class OrderInfo
    {
        public Guid Id { get; set; }
        public string RequestingStation { get; set; }
        public DateTime CreationTimeStamp { get; set; }
        public PatientInfo Patient { get; set; }
        public DescriptorInfo OrderMediaType { get; set; }
        public OrderState State { get; set; }
        public long ExternalOrderId { get; set; }
        public string ExternalAccessionNumber { get; set; }
        public string[] ClassicRegions { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// Lower-case members numbered 0 to 3; an OrderInfo whose State is never set reads as
    /// scheduled.
    /// </summary>
    public enum OrderState
    {
        scheduled, accepted, inProgress, completed
    }

    public class OrderPatientSnapshot
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public Sex Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public bool IsPatientPregnant { get; set; }
        /// <summary>
        /// Non-nullable, so it is 0 whenever it is not set, including when IsPatientPregnant is
        /// false.
        /// </summary>
        public int WeekOfPregnancy { get; set; }
    }

    public class OrderUpdateInfo
    {
        public OrderUpdateInfo() {}

        /// <summary>
        /// Every parameter defaults to null, so callers can name only the fields they fill, for
        /// example new OrderUpdateInfo(reason: "x"), leaving the other three null.
        /// </summary>
        public OrderUpdateInfo(OrderPatientSnapshot patient = null,
            string descriptorLogicalName = null, string reason = null, string requestingStation = null)
        {
            this.Patient = patient;
            this.DescriptorLogicalName = descriptorLogicalName;
            this.Reason = reason;
            this.RequestingStation = requestingStation;
        }

        public OrderPatientSnapshot Patient { get; set; }
        public string DescriptorLogicalName { get; set; }
        public string Reason { get; set; }
        public string RequestingStation { get; set; }
    }
}
