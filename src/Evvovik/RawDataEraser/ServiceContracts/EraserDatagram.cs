/*
 * Describes one eraser sent over WCF: a Guid, a title and its list of raw data categories, which
 * nothing here initializes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evvovik.RawDataEraser.ServiceContracts
{
    [DataContract]
    public class EraserDatagram
    {
        [DataMember]
        public Guid Guid { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public List<RawDataCategoryDatagram> RawDataCategories { get; set; }
    }
}
