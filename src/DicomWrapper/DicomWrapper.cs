/*
 * Plain value structs with public fields: key/value tags, named groups of tags, and descriptors of
 * representatives.
 */
namespace DicomWrapper
{
    public struct DicomTag
    {
        public string key;
        public string value;
    }

    public struct SequenceGroup //named key, a list of pair key/value
    {
        public string _key;
        /// <summary>
        /// In a default-initialized struct this stays null until an array is assigned.
        /// </summary>
        public DicomTag[] _value;
    }

    public struct Representative
    {
        public RepType repType;
        public string relRepresentativePath;
        public string metadata;
        public string seriesUID;
        public uint estimatedSize;
    }
}
