/*
 * Request parameter that identifies a referenced item by Guid together with its ReferencedType,
 * marked for data-contract and runtime serialization.
 */
using System;
using System.Runtime.Serialization;
using VelnoLin.Tools;

namespace VelnoLin.Data.Services.Contracts.Parameters
{
    [Serializable]
    [DataContract]
    public class MetaDataRequestInfo
    {
        [DataMember]
        public Guid ReferencedGuid { get; set; }

        [DataMember] 
        public ReferencedType ReferencedType { get; set; }
    }
}
