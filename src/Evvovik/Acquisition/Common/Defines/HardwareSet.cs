/*
 * Groups hardware components under a set type and a name. Equality compares the type, the name and
 * the component list in order. The hash uses only the type, which keeps equal sets hashing alike.
 * GenerateHash reduces the serial numbers of the diaphragm, sensor, tube and generator components
 * to a SHA-1 digest.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    public class HardwareSet
    {
        [XmlElement(ElementName = "Type")]
        public HARDWARE_SET_TYPE Type { get; set; }

        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "HardwareComponents")]
        public List<HardwareComponent> HardwareComponents { get; set; }

        public HardwareSet()
        {
            Type = HARDWARE_SET_TYPE.Unknown;
            HardwareComponents = new List<HardwareComponent>();
        }

        /// <summary>
        /// Copies the list but not the components, so both sets share the same HardwareComponent
        /// instances.
        /// </summary>
        public HardwareSet(HardwareSet copyFrom)
        {
            Type = copyFrom.Type;
            Name = copyFrom.Name;
            HardwareComponents = new List<HardwareComponent>();
            foreach (HardwareComponent comp in copyFrom.HardwareComponents)
            {
                HardwareComponents.Add(comp);
            }
        }

        public override bool Equals(object obj)
        {
            HardwareSet compareTo = obj as HardwareSet;
            if (compareTo == null)
                return false;
            // SequenceEqual applies HardwareComponent.Equals item by item, so the same components
            // in a different order make the sets unequal.
            return Type == compareTo.Type &&
                   Name == compareTo.Name &&
                   HardwareComponents.SequenceEqual(compareTo.HardwareComponents);
        }

        public override int GetHashCode()
        {
            return (int) Type;
        }

        /// <summary>
        /// Returns the first component of the given type in list order, or null when none matches
        /// or the list is null.
        /// </summary>
        public HardwareComponent TryGetHardwareComponentWithType(HARDWARE_COMPONENT_TYPE type)
        {
            if (HardwareComponents == null)
            {
                return null;
            }

            for (var i = 0; i < HardwareComponents.Count; i++)
            {
                if (HardwareComponents[i].Type == type)
                {
                    return HardwareComponents[i];
                }
            }
            return null;
        }

        public byte[] GenerateHash()
        {
            var completeStringForHash = "";
            // Serial numbers are trimmed and joined in list order with no separator, so reordering
            // the components changes the hash.
            foreach (HardwareComponent component in HardwareComponents)
            {
                if (component.Type == HARDWARE_COMPONENT_TYPE.Diaphragm ||
                    component.Type == HARDWARE_COMPONENT_TYPE.Sensor ||
                    component.Type == HARDWARE_COMPONENT_TYPE.Tube ||
                    component.Type == HARDWARE_COMPONENT_TYPE.Generator)
                {
                    completeStringForHash += component.SerialNumber.Trim() ;
                }
            }
            try
            {
                // The string is encoded as UTF-16 and SHA-1 yields 20 bytes; any exception raised
                // in this block returns null instead.
                UnicodeEncoding encoding = new UnicodeEncoding();
                byte[] message = encoding.GetBytes(completeStringForHash);
                SHA1Managed hashString = new SHA1Managed();
                return hashString.ComputeHash(message);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
