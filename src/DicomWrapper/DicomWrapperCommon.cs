/*
 * Shared value types: a directory record struct, plus enums for wrapper mode and representative
 * type.
 */
namespace DicomWrapper
{
    public struct DicomDirElement
    {
        public string _recordType;
        public string _sopClassInstanceUID;
        public string _relativePath;
    }

    public enum DWMode
    {
        /// <summary>
        /// Zero value, so default or unset fields read as UNDEFINED.
        /// </summary>
        UNDEFINED = 0,
        FAILED = 1,
        LOAD = 2,
        CREATEFILE = 3,
        CREATEDIR = 4
    }

    public enum RepType
    {
        UNDEFINED = 0,
        EVVOVIK_REPRESENTATIVE = 1,
        EVVOVIK_MULTIFRAME = 2,
        THIRDPARTY_IMAGE = 3,
        THIRDPARTY_VOLUME = 4
    }
}
