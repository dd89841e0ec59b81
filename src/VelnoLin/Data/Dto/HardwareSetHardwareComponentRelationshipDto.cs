/*
 * A data-contract DTO that pairs a hardware set id with a hardware component id. It overrides
 * equality so that two instances naming the same pair compare equal and produce the same hash.
 */
using System.Runtime.Serialization;
using DtoBase = VelnoLin.Data.Dto.Base.DtoBase;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class HardwareSetHardwareComponentRelationshipDto : DtoBase
    {
        private int _hardwareSetId;
        private int _hardwareComponentId;

        [DataMember]
        public virtual int HardwareSetId
        {
            get { return _hardwareSetId; }
            set { _hardwareSetId = value; }
        }

        [DataMember]
        public virtual int HardwareComponentId
        {
            get { return _hardwareComponentId; }
            set { _hardwareComponentId = value; }
        }

        public override bool Equals(object obj)
        {
            // Anything that is not this type, including null, gives null from the cast and so is
            // treated as unequal.
            var that = obj as HardwareSetHardwareComponentRelationshipDto;
            if (that == null) return false;
            if (this.HardwareSetId != that.HardwareSetId) return false;
            return this.HardwareComponentId == that.HardwareComponentId;
        }

        public override int GetHashCode()
        {
            string hashCode;
            // The separator keeps pairs apart: 3 and 12 give "3|12" while 31 and 2 give "31|2", so
            // the two pairs produce different strings.
            hashCode = this.HardwareSetId.ToString() + "|";
            hashCode += this.HardwareComponentId.ToString();
            return hashCode.GetHashCode();
        }

    }
}
