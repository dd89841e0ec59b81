/*
 * Builds the acquisition info for an XG volume. It reads TIFF tags, supplemental data and macros
 * from one in-memory copy of a representative TIFF and combines them into raw info. That raw info
 * is paired with the LibParams element of the FBP params XML.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    /// Client specific code to process an XG volume while loading.
    /// </summary>
    public class ClientSideXGVolumeProcessing
    {
        public static IAcquisitionInfoSource LoadAcquisitionInfo(Stream representativeTiffStream, string fbpParamsXml)
        {
            using (var memoryStream = representativeTiffStream.LoadIntoMemoryStream())
            using (var fiBitmap = new FreeImageBitmap(memoryStream))
            {
                // GetBuffer can return more bytes than the stream holds, which is why the two
                // Evvovik readers below also receive the real length.
                var tiffTags = FreeImageReader.GetTiffTags(fiBitmap, memoryStream.GetBuffer(), EncodingHelper.GetCurrentEncoding());
                var tiffSupplement = EvvovikTiffReader.GetTiffSupplemental(memoryStream.GetBuffer(), (int)memoryStream.Length);
                var tiffMacros = EvvovikTiffReader.GetTiffMacros(memoryStream.GetBuffer(), (int)memoryStream.Length);
                var rawInfo = new RawInfo.EvvovikTiffRawInfo(tiffTags, tiffSupplement, tiffMacros);
                // FirstOrDefault yields null when FBPParams or LibParams is missing, and that null
                // is passed on to AcquisitionInfoSource.
                var libParams = XDocumentUtil.SaveParse(fbpParamsXml).Elements("FBPParams").Elements("LibParams").FirstOrDefault();
                return new AcquisitionInfoSource(rawInfo, libParams);
            }
        }
    }
}
