/*
 * Requests a new order for a patient and a descriptor; ExecutionMode may be left null.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.Order
{
    public class OrderCreateInfo
    {
        public Guid PatientId { get; set; }

        public string DescriptorLogicalName { get; set; }

        public OrderExecutionMode? ExecutionMode { get; set; }
    }
}
