using System.Collections.Generic;
using VelnoLin.Tools.MediaFileIO.Tiff;

namespace Evvovik.MediaStorage.RawInfo
{
    /// <summary>
    /// Raw data for Evvovik Codecs
    /// </summary>
    public class EvvovikTiffRawInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EvvovikTiffRawInfo()
        {
            // Without tags the object is marked as the older codec format. Only the tag-taking
            // constructor sets V4_1_2.
            TiffCodecVersion = TiffCodecVersion.Before4_1_2;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public EvvovikTiffRawInfo(List<FreeImageTiffTag> tiffTags, SupplementalData supplementalData, byte[] macroData)
        {
            // The arguments are stored by reference without null checks, so changes made by the
            // caller after construction show up here.
            TiffCodecVersion = TiffCodecVersion.V4_1_2;
            TiffTags = tiffTags;
            EvvovikSupplemental = supplementalData;
            EvvovikMacroData = macroData;
        }

        /// <summary>
        /// The TIFF Codec Version provided for Evvovik
        /// </summary>
        public TiffCodecVersion TiffCodecVersion { get; set; }

        /// <summary>
        /// TIFF tag list describing the TIFF file
        /// </summary>
        public List<FreeImageTiffTag> TiffTags { get; set; }

        /// <summary>
        /// Collection of image data that has to be stored within proprietary TIFF macro data that
        /// is stored apart from image data within an additional TIFF IFD of a given Evvovik converted TIFF
        /// </summary>
        public SupplementalData EvvovikSupplemental { get; set; }

        /// <summary>
        /// Byte stream of image macro data that is stored apart from image data within an additional TIFF IFD of a given Evvovik converted TIFF
        /// </summary>
        public byte[] EvvovikMacroData { get; set; }
    }
}
