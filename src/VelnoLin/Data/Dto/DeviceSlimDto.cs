/*
 * A data-contract DTO that carries a device's identifier, type, name and location as plain
 * strings. It sets no defaults and does no validation, so every property stays null until
 * something assigns it.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class DeviceSlimDto : ActiveDtoStandardBase
    {
        private string _deviceUid;
        private string _deviceType;
        private string _name;
        private string _location;

        /// <summary>
        /// Each property is marked DataMember so it takes part in serialization, and is virtual so
        /// derived types can override it.
        /// </summary>
        [DataMember]
        public virtual string DeviceUid
        {
            get { return _deviceUid; }
            set { _deviceUid = value; }
        }

        [DataMember]
        public virtual string DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        [DataMember]
        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public virtual string Location
        {
            get { return _location; }
            set { _location = value; }
        }
    }
}
