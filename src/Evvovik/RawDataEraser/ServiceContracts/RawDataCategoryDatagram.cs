/*
 * One raw data category sent over WCF: its Guid, title, an IsEnabled flag and a whole number of
 * days in EffectivePeroidInDays.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.RawDataEraser.ServiceContracts
{
    [DataContract]
    public class RawDataCategoryDatagram
    {
        [DataMember]
        public Guid Guid { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public int EffectivePeroidInDays { get; set; }
    }
}
