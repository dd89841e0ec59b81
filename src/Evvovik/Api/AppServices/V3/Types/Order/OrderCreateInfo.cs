using System;

namespace Evvovik.Api.AppServices.V3.Types.Order
{
    /// <summary>
    /// Request to open an order for a patient and descriptor.
    /// </summary>
    public class OrderCreateInfo
    {
        public Guid PatientId { get; set; }

        public string DescriptorLogicalName { get; set; }
    }
}
