using System;

namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Request to build a layout for a patient and order, with overall size and boxes.
    /// </summary>
    public class ViewsetInstanceCreationInfo
    {
        public Guid PatientId { get; set; }

        public Guid OrderId { get; set; }

        public string DescriptorLogicalName { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public ViewboxInstanceInfo[] Viewboxes { get; set; }
    }
}
