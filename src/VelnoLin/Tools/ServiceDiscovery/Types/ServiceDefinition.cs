/*
 * Holds one service's name, description, type and availability as mutable properties. The only
 * constructor sets all four, so code that creates a definition must supply every value.
 */
namespace VelnoLin.Tools.ServiceDiscovery.Types
{
    public class ServiceDefinition
    {
        public ServiceDefinition(
            string serviceName,
            string serviceDescription,
            ServiceType serviceType,
            ServiceAvailability serviceAvailability)
        {
            ServiceName = serviceName;
            ServiceDescription = serviceDescription;
            ServiceType = serviceType;
            Availability = serviceAvailability;
        }

        public ServiceAvailability Availability { get; set; }

        public ServiceType ServiceType { get; set; }

        public string ServiceName { get; set; }

        public string ServiceDescription { get; set; }
    }
}
