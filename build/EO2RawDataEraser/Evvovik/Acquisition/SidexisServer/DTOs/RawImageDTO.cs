/*
 * Metadata record for stored raw images. The two flags are serialized as XML, while the corrected
 * raw byte arrays are XmlIgnore and are loaded and deleted as separate entries by
 * SerializationExtensions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.SidexisServer.DTOs
{
    public class RawImageDTO
    {
        public const string METADATA_KEY = "Evvovik.Acquisition.SidexisServer.DTOs.RawImageDTO";

        /// <summary>
        /// XmlSerializer uses this constructor, so the list is non-null after deserialization and
        /// its blobs are picked up when loading.
        /// </summary>
        public RawImageDTO()
        {
            RawDataCorrected = new List<Byte[]>();
        }

        public RawImageDTO(long eraserVersion)
            : this()
        {
            EraserVersion = eraserVersion;
        }

        public Boolean DeletionStarted { get; set; }

        public long EraserVersion { get; set; }

        [XmlIgnore]
        public List<Byte[]> RawDataCorrected { get; set; }

        public void AddCorrectedRawData(Byte[] correctedRawData)
        {
            RawDataCorrected.Add(correctedRawData);
        }
    }
}
