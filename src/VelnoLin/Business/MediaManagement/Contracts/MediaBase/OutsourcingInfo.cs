using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Information about media that was outsourced, e.g. read from external medium upon opening
    /// the outsourced media.
    /// </summary>
    public class OutsourcingInfo
    {
        /// <summary>
        /// Every value is stored as given with no checks; any of them may be null, and the
        /// properties cannot be changed later.
        /// </summary>
        public OutsourcingInfo(string mediaFilePath, DateTime? outsourcedDate, string outsourcingType, string outsourcingVolume, string outsourcingLocation, string outsourcedFile)
        {
            MediaFilePath = mediaFilePath;
            // Nullable because the outsourcing date may be missing from the external medium.
            OutsourcedDate = outsourcedDate;
            OutsourcingType = outsourcingType;
            OutsourcingVolume = outsourcingVolume;
            OutsourcingLocation = outsourcingLocation;
            OutsourcedFile = outsourcedFile;
        }

        /// <summary>
        /// Path to the file on the file system.
        /// </summary>
        public string MediaFilePath { get; private set; }

        /// <summary>
        /// Date of outsourcing retrieved from external location
        /// </summary>
        public DateTime? OutsourcedDate { get; private set; }

        /// <summary>
        /// Type of the outsourcing (e.g. CD, DVD, etc)
        /// </summary>
        public string OutsourcingType { get; private set; }

        /// <summary>
        /// Exact volume from the medium selected to read from. I.e. 2/4
        /// </summary>
        public string OutsourcingVolume { get; private set; }

        /// <summary>
        /// Path/Location on external medium
        /// </summary>
        public string OutsourcingLocation { get; private set; }

        /// <summary>
        /// Path/Location of the exact file on the external medium
        /// </summary>
        public string OutsourcedFile { get; private set; }
    }
}
