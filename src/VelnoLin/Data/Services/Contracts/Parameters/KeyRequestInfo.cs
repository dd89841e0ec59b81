/*
 * Request parameter holding one integer key, marked for data-contract and runtime serialization.
 */
using System;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Services.Contracts.Parameters
{
    [Serializable]
    [DataContract]
    public class KeyRequestInfo
    {
        [DataMember]
        public int Key { get; set; }
    }
}
