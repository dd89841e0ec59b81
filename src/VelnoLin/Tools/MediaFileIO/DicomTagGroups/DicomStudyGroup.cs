using DicomFileWrapper;
using System.Drawing;

namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wraps one reader and exposes a few image-level tags of group 0x0020 as raw strings; no
    /// parsing or validation is done here, so callers get whatever text the reader returns.
    /// </summary>
    public class DicomStudyGroup
    {
        /// <summary>
        /// All properties read through this reader on every access, so values always reflect the
        /// file the reader currently holds.
        /// </summary>
        private readonly DicomFileReader _dcmAccess;

        public DicomStudyGroup(DicomFileReader dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }

        /// <summary>
        /// Identifies the series that the image belongs to.
        /// </summary>
        public string SeriesInstanceUID => _dcmAccess.GetTag(0x0020, 0x000E);

        /// <summary>
        /// Indicates the patient orientation.
        /// </summary>
        /// <remarks>
        /// Should follow this pattern: Patient/Specimen location at time of acquisition.
        /// L = Left, R = Right, A = Anterior, P = Posterior, F = Feet, H = Head
        /// Example:
        /// LPF = Left,Posterior,Feet first
        /// AFL = Anterior,Feet,Left first
        /// </remarks>
        public string PatientOrientation => _dcmAccess.GetTag(0x0020, 0x0020);

        /// <summary>
        /// Indicates patient position with respect to the scanner.
        ///
        /// (3D real origin) (x ímm, y ímm, z ímm) 
        /// 1st pixel position in the mri slice. Position of the upper left hand corner of the image.
        /// </summary>
        /// <remarks>
        /// The top left hand corner of the image - from the radiological point of view! This means that the image
        /// must be flipped.
        /// 
        /// Why is the image position flipped in Z? Since it's in LPS format, we assume the order is X,Y,Z.
        ///
        /// Example:
        /// Z is normally Negative towards the head. Position of the upper left hand corner of the image
        /// Negative would mean that it's towards the head.
        /// Positive would mean that it's towards the feet, but since the image is left/right flipped,
        /// feet would be on the right.
        /// </remarks>
        public string ImagePositionPatient => _dcmAccess.GetTag(0x0020, 0x0032);

        /// <summary>
        /// Indicates if an Image is from paired organs (L/R) or not. Helpful when navigating images.
        /// </summary>
        public string ImageLaterality => _dcmAccess.GetTag(0x0020, 0x0062);

        /// <summary>
        /// Any commentary on the image.
        /// </summary>
        public string ImageComments => _dcmAccess.GetTag(0x0020, 0x4000);
    }
}
