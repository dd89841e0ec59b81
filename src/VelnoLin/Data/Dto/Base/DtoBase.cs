using System;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Base
{
    /// <summary>
    /// Lets these subtypes deserialize wherever DtoBase is the declared type.
    /// </summary>
    [KnownType(typeof (PatientDto))]
    [KnownType(typeof (FindingDto))]
    [KnownType(typeof (MediaBaseDto))]
    [Serializable]
    [DataContract(IsReference = true)]
    public abstract class DtoBase
    {
        [DataMember]
        public virtual int Key { get; set; }

        /// <summary>
        /// Not stored yet: the database has given it no key.
        /// </summary>
        public virtual bool IsNew => Key == 0;
    }
}
