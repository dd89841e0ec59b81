/*
 * Describes a hardware component by name, serial number and component type, together with the
 * hardware sets it belongs to. The scalar values and the set list are serialized data members
 * reached through virtual properties over private fields.
 */
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class HardwareComponentDto : ActiveDtoStandardBase
    {
        private string nameField;

        private string serialNumberField;

        private string componentTypeField;

        /// <summary>
        /// Holds HardwareSetDto objects themselves rather than their ids, so serializing a
        /// component also serializes every set in this list.
        /// </summary>
        private System.Collections.Generic.IList<HardwareSetDto> hardwareSetsField;
            
        public HardwareComponentDto()
        {
            // Gives a component built with new an empty, writable list, so callers can Add without
            // a null check; DataContractSerializer does not run this constructor, so after
            // deserialization the list is whatever the payload supplied.
            HardwareSets = new System.Collections.Generic.List<HardwareSetDto>();
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string SerialNumber
        {
            get
            {
                return this.serialNumberField;
            }
            set
            {
                this.serialNumberField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string ComponentType
        {
            get
            {
                return this.componentTypeField;
            }
            set
            {
                this.componentTypeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.Collections.Generic.IList<HardwareSetDto> HardwareSets
        {
            get
            {
                return this.hardwareSetsField;
            }
            // Replaces the list reference outright and accepts null, which undoes the empty list
            // from the constructor.
            set
            {
                this.hardwareSetsField = value;
            }
        }
    }
}
