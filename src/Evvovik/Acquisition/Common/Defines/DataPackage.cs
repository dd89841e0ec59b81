using System;

namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// A value type, so assigning it copies the references to Data and the strings but not the byte
    /// array itself.
    /// </summary>
    [Serializable]
    public struct DataPackage
    {
        /// <summary>
        /// The path to the sender of package
        /// </summary>
        public string Sender;

        public byte[] Data;

        /// <summary>
        /// The file name without directory path
        /// </summary>
        public String FileName;

        /// <summary>
        /// The remote file path 
        /// </summary>
        public string Src;

        /// <summary>
        /// The local target file path
        /// </summary>
        public string Dest;

        public FileType FileType;

        public override string ToString()
        {
            // Only the byte count is printed, never the content, and a null array shows as
            // "(null)".
            string length = Data != null ? Data.Length.ToString() : "(null)";
            return string.Format("Sender:      {0}\r\nData length: {1}\r\nFileName:    {2}\r\nSrc:         {3}\r\nDest:        {4}\r\nFileType:    {5}",
                Sender, length, FileName, Src, Dest, FileType);
        }
    }
}
