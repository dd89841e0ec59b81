/*
 * Holds one culture's short and verbose names, serialized under the property names with no key
 * overrides.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Viewsets
{
    [DataContract]
    public class DescriptorLocalizationDto
    {
        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public string ShortName { get; set; }

        [DataMember]
        public string VerboseName { get; set; }
    }
}
