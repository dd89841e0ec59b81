/*
 * Holds one serializable key-value text pair, as listed in a registered device's information.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.DeviceRegistration
{
    [DataContract]
    public class UserDefinedInformation
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
