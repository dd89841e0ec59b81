/*
 * A lighter data-contract view of a hardware set. It keeps the name, optional type and string
 * identifier, but replaces the full device object with a nullable device id and carries no
 * component or quality-check lists.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class HardwareSetSlimDto : ActiveDtoStandardBase
    {
        private string _name;
        private int? _hardwareSetType;
        private string _hardwareSetUId;
        private int? _deviceId;

        [DataMember]
        public virtual string Name
        {
            get => _name;
            set => _name = value;
        }

        [DataMember]
        public virtual int? HardwareSetType
        {
            get => _hardwareSetType;
            set => _hardwareSetType = value;
        }

        [DataMember]
        public virtual string HardwareSetUId
        {
            get => _hardwareSetUId;
            set => _hardwareSetUId = value;
        }

        /// <summary>
        /// Null when no device id has been assigned to the set.
        /// </summary>
        [DataMember]
        public virtual int? DeviceId
        {
            get => _deviceId;
            set => _deviceId = value;
        }
    }
}
