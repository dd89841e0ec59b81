using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evvovik.MediaStorage.RawInfo
{
    /// <summary>
    /// Raw info for NG acquisition data
    /// </summary>
    public class AcquisitionRawInfo
    {
        /// <summary>
        /// Order and duplicate keys are kept as given. The list holds pairs, not a dictionary.
        /// </summary>
        private readonly List<SerializableTuple<string, string>> _acquisitionData;

        /// <summary>
        /// Constructor
        /// </summary>
        public AcquisitionRawInfo()
        {
            // The parameterless constructor leaves an empty list that the XML serializer can fill
            // through AcquisitionDataSerialized.
            _acquisitionData = new List<SerializableTuple<string, string>>();
        }

        /// <summary>
        /// Constructor for creating new AcquisitionRawInfo object
        /// </summary>
        /// <param name="acquisitionData">Acquisition data that will be saved</param>
        public AcquisitionRawInfo(IEnumerable<Tuple<string, string>> acquisitionData)
        {
            // Passing null throws when Select runs. The pairs are copied into the internal list,
            // so later changes to the source sequence are not seen.
            _acquisitionData = acquisitionData.Select(it => new SerializableTuple<string, string>(it.Item1, it.Item2)).ToList();
        }

        /// <summary>
        /// Get the raw acquisition data that was provided in constructor or deserialized from stored TIFF (by Evvovik.MediaStorage plugin)
        /// </summary>
        [XmlIgnore]
        public List<Tuple<string, string>> AcquisitionData
        {
            // A new list is built on every call, so adding to the result does not change the
            // stored data.
            get { return _acquisitionData.Select(it => Tuple.Create(it.Item1, it.Item2)).ToList(); }
        }

        /// <summary>
        /// Serialized form of acquisition data for conservation in TIFF
        /// </summary>
        public List<SerializableTuple<string, string>> AcquisitionDataSerialized
        {
            // The live list is returned, not a copy. XmlSerializer fills a getter-only list
            // property through this reference, and callers can change the stored data through it
            // as well.
            get { return _acquisitionData; }
        }
    }

    /// <summary>
    /// Tuple that can be serialized to XML
    /// </summary>
    public class SerializableTuple<T1, T2>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SerializableTuple()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SerializableTuple(T1 item1, T2 item2)
        {
            // The public setters and the empty constructor exist for XmlSerializer, which needs
            // both.
            Item1 = item1;
            Item2 = item2;
        }

        /// <summary>
        /// First item of the tuple
        /// </summary>
        public T1 Item1 { get; set; }

        /// <summary>
        /// Second item of the tuple
        /// </summary>
        public T2 Item2 { get; set; }
    }
}
