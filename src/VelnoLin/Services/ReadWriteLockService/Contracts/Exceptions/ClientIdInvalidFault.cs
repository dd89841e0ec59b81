using System.Runtime.Serialization;

namespace VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions
{
    /// <summary>
    /// Detail of the fault with which the lock service refuses a call of a client id that is not
    /// registered (never registered, deregistered, or lost with a restart of the service).
    /// </summary>
    [DataContract]
    public class ClientIdInvalidFault
    {
        public ClientIdInvalidFault(string invalidClientId)
        {
            InvalidClientId = invalidClientId;
        }

        [DataMember]
        public string InvalidClientId { get; set; }
    }
}
