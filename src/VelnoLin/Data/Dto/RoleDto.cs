/*
 * Serializable role record with a name and a visibility flag, keyed by its property names when
 * serialized.
 */
using VelnoLin.Data.Dto.Base;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class RoleDto : DtoStandardBase
    {
        [DataMember]
        public virtual string RoleName { get; set; }
        [DataMember]
        public virtual bool IsVisible { get; set; }
        public RoleDto() { }
    }
}
