/*
 * Carries only a hardware component's name, serial number and component type, with no collection
 * of hardware sets, so it serializes much less than the full component. Each value is a data
 * member exposed through a virtual property over a private field.
 */
namespace VelnoLin.Data.Dto
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class HardwareComponentSlimDto : ActiveDtoStandardBase
    {
        private string nameField;

        private string serialNumberField;

        private string componentTypeField;

        /// <summary>
        /// Matches the full component's data member names, so the two types line up field by field
        /// for these three values.
        /// </summary>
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
    }
}
