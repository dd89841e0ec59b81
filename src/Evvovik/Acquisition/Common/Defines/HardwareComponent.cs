/*
 * Identifies one hardware part by type, name and serial number. Equality is by value over all
 * three fields, so components can be compared, and looked up in sets and hash tables.
 */
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [System.Serializable]
    public class HardwareComponent
    {
        [XmlElement(ElementName = "Type")] 
        public HARDWARE_COMPONENT_TYPE Type { get; set; }

        [XmlElement(ElementName = "Name")]  
        public string Name { get; set; }

        [XmlElement(ElementName = "SerialNumber")]  
        public string SerialNumber { get; set; }

        public HardwareComponent()
        {
            Type = HARDWARE_COMPONENT_TYPE.Unknown;
        }

        public override bool Equals(object obj)
        {
            HardwareComponent compareTo = obj as HardwareComponent;
            if (compareTo == null)
                return false;
            return Type == compareTo.Type &&
                   Name == compareTo.Name &&
                   SerialNumber == compareTo.SerialNumber;
        }

        /// <summary>
        /// XORs the three parts and counts null strings as 0, so components that are equal under
        /// Equals always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            var nameHash = Name == null ? 0 : Name.GetHashCode();
            var serialNumberHash = SerialNumber == null ? 0 : SerialNumber.GetHashCode();
            return (int)Type ^ nameHash ^ serialNumberHash;
        }
    }
}
