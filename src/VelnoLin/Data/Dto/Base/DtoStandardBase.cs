/*
 * Adds a Guid, a deletion flag and an optional deletion date to the keyed base type, all
 * serialized as data members.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;



namespace VelnoLin.Data.Dto.Base
{
    [DataContract]
    [Serializable]
    public abstract class DtoStandardBase : DtoBase
    {
        [DataMember]
        public virtual Guid Guid { get; set; }

        [DataMember]
        public virtual bool IsDeleted { get; set; }

        [DataMember]
        public virtual DateTime? DeletionDate { get; set; }
    }
}
