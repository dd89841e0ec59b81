/*
 * Pairs a function id key with an integer value, serialized as Key and Value elements, for program
 * preselection.
 */
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [System.Serializable]
    public class PreselectionParam
    {
        [XmlElement(ElementName = "Key")]
        public P2K_EO_FCTID_TYPE Key;

        [XmlElement(ElementName = "Value")]
        public int Value;

        public PreselectionParam()
        {
        }
    }
}
