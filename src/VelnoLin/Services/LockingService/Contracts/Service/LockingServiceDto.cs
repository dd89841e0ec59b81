/*
 * Data contracts the locking service serializes. ResourceDto pairs a resource name with a
 * ClientDto, and AcquisitionResult reports how a named resource fared, deriving Success from
 * whether a friendly name was given.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Services.LockingService.Contracts.Service
{
    [DataContract]
    public class ClientDto
    {
        public ClientDto(string id, string friendlyName, bool hasSafeLock)
        {
            Id = id;
            FriendlyName = friendlyName;
            HasSafeLock = hasSafeLock;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so deserialized instances get the wire
        /// values, not these empty strings. HasSafeLock defaults to false here.
        /// </summary>
        public ClientDto()
        {
            Id = string.Empty;
            FriendlyName = string.Empty;
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string FriendlyName { get; set; }

        [DataMember]
        public bool HasSafeLock { get; set; }
    }

    [DataContract]
    public class ResourceDto
    {
        public ResourceDto(string name, ClientDto client)
        {
            Name = name;
            Client = client;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ClientDto Client { get; set; }
    }

    [DataContract]
    public class AcquisitionResult
    {
        public AcquisitionResult(string resourceName, string friendlyName = null)
        {
            ResourceName = resourceName;
            FriendlyName = friendlyName;
            // A null friendlyName means success, and any other value, even "", means failure. For
            // example, new AcquisitionResult("r1") gives Success true, while new
            // AcquisitionResult("r1", "svcA") gives false.
            Success = friendlyName == null;
        }

        /// <summary>
        /// The public setter lets Success be changed after construction so that it no longer
        /// matches FriendlyName.
        /// </summary>
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public string ResourceName { get; set; }

        [DataMember]
        public string FriendlyName { get; set; }
    }
}
