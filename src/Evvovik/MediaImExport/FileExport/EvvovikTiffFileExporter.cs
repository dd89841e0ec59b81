using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using Evvovik.MediaImExport.FileExport.EvvovikTiff;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileExport
{
	/// <summary>
	///   Evvovik Tiff exporter.
	/// </summary>
	public class EvvovikTiffFileExporter : IRasterImageFileExporter
	{
		/// <summary>
		/// Standard TIFF tag numbers for XResolution, YResolution and ResolutionUnit; unit value 3
		/// means centimetres.
		/// </summary>
		private const ushort XResolutionTag = 282;
		private const ushort YResolutionTag = 283;
		private const ushort ResolutionUnitTag = 296;
		private const ushort ResolutionUnitCentimeter = 3;

		private readonly ILogger _logger;

		/// <summary>
		/// Initializes a new instance of the <see cref="EvvovikTiffFileExporter"/> class.
		/// </summary>
		/// <param name="loggerService"></param>
		public EvvovikTiffFileExporter(ILoggerService loggerService)
		{
			_logger = loggerService.GetLogger(GetType());
		}

		/// <summary>
		///   Gets the file formats supporter by this exporter.
		/// </summary>
		/// <returns>the supported file formats.</returns>
		public List<CodecFileFormat> GetSupportedFileFormats()
		{
			return new List<CodecFileFormat>
			{
				new CodecFileFormat(new Guid("F6FA8943-4966-42DE-BEDC-CE0C954BDF4C"), "TIF", ".tif")
			};
		}

		/// <summary>
		///   Exports a EvvovikTiff image.
		/// </summary>
		/// <param name="pixelData">The pixel data.</param>
		/// <param name="rasterImageHeader">The bitmap header.</param>
		/// <param name="formatKey">The file format.</param>
		/// <param name="mediaBaseModel">The media base model.</param>
		/// <param name="anonymize">if set to <c>true</c> the patient data must be anonymized (e.g. birthdate).</param>
		/// <returns>the exported image.</returns>
		public Stream Export(byte[] pixelData, RasterImageHeader rasterImageHeader, string formatKey, IMediaBaseModel mediaBaseModel, bool anonymize)
		{
			// Null when there are no orientation markers; the null is passed on unchanged rather
			// than treated as false.
			var hasLrMarker = mediaBaseModel.AcquisitionInfo.OrientationMarkers?.Any();

			var evvovikTiffRawInfo = RawInfoToEvvovikTiffConverter.ConvertToEvvovikTiffRawInfo(mediaBaseModel, anonymize, hasLrMarker);

			return Export(pixelData, rasterImageHeader, evvovikTiffRawInfo, hasLrMarker);
		}

		/// <summary>
		/// Exports the specified raster data to a <see cref="Stream"/>, using an <see cref="EvvovikTiffRawInfo"/>
		/// </summary>
		/// <param name="pixelData">The pixel data.</param>
		/// <param name="rasterImageHeader">The raster image header.</param>
		/// <param name="evvovikTiffRawInfo">The Evvovik Tiff raw info.</param>
		/// <param name="lrMarkerPresent">Whether or not there is an orientation marker present on this image.</param>
		/// <returns>the exported image.</returns>
		public Stream Export(byte[] pixelData, RasterImageHeader rasterImageHeader, EvvovikTiffRawInfo evvovikTiffRawInfo, bool? lrMarkerPresent = null)
		{
			Assertion.NotNull(pixelData, () => pixelData);

			using (FreeImageBitmap bitmap = FreeImageWriter.SetRasterImageDataAndHeader(pixelData.ToArray(), rasterImageHeader))
			{
				// Tags are set on the bitmap before saving so FreeImage writes them into the file.
				foreach (var freeImageTiffTag in evvovikTiffRawInfo.TiffTags)
				{
					FreeImageWriter.SetTiffTag(bitmap, freeImageTiffTag);
				}

				// Padding must happen before saving, because the saved bytes are the ones patched
				// below.
				EnsureSizeConstraint(bitmap);

				byte[] freeImageBytes;
				using (MemoryStream freeImageByteStream = new MemoryStream())
				{
					// FreeImage saves all bytes little endian.
					FREE_IMAGE_SAVE_FLAGS saveFlags = FREE_IMAGE_SAVE_FLAGS.TIFF_NONE;

					bitmap.Save(freeImageByteStream, FREE_IMAGE_FORMAT.FIF_TIFF, saveFlags);

					// GetBuffer may return more bytes than were written; the supplemental writer
					// receives that whole buffer.
					freeImageBytes = EvvovikTiffWriter.SetTiffSupplemental(freeImageByteStream.GetBuffer(), evvovikTiffRawInfo.EvvovikSupplemental);
				}

				// Patches the resolution values in place after the supplemental data is added, so
				// the tags hold the final values.
				PatchTiffTagsBinary(rasterImageHeader, freeImageBytes);

				// The macro data is appended after the TIFF bytes, outside any TIFF structure.
				MemoryStream concatenate = new MemoryStream(freeImageBytes.Length + evvovikTiffRawInfo.EvvovikMacroData.Length);

				concatenate.Write(freeImageBytes, 0, freeImageBytes.Length);
				concatenate.Write(evvovikTiffRawInfo.EvvovikMacroData, 0, evvovikTiffRawInfo.EvvovikMacroData.Length);
				concatenate.Position = 0;
				return concatenate;
			}
		}

		/// <summary>
		/// Pads width and height up to multiples of four by enlarging to the right and bottom with
		/// zeros, e.g. 1021 x 766 becomes 1024 x 768. Only 16-bit greyscale is padded; other types
		/// stay unchanged.
		/// </summary>
		private void EnsureSizeConstraint(FreeImageBitmap bitmap)
		{
			var widthExtension = DistanceToNextFour(bitmap.Width);
			var heightExtension = DistanceToNextFour(bitmap.Height);

			if (widthExtension > 0 || heightExtension > 0)
			{
				// call proper EnlargeCanvas function overload depending on image-type.
				switch (bitmap.ImageType)
				{
					case FREE_IMAGE_TYPE.FIT_UINT16:
						var success = bitmap.EnlargeCanvas<ushort>(0, 0, widthExtension, heightExtension, 0);
						// A failed enlargement is only logged, and the export goes on with the
						// original size.
						if (!success)
							_logger.Warn("EvvovikTiffFileExporter.EnsureSizeConstraint failed. Image type was: FIT_UINT16");
						break;
					case FREE_IMAGE_TYPE.FIT_INT16:
						var success2 = bitmap.EnlargeCanvas<short>(0, 0, widthExtension, heightExtension, 0);
						if (!success2)
							_logger.Warn("EvvovikTiffFileExporter.EnsureSizeConstraint failed. Image type was FIT_INT16");
						break;
					case FREE_IMAGE_TYPE.FIT_UNKNOWN:
					case FREE_IMAGE_TYPE.FIT_BITMAP:
					case FREE_IMAGE_TYPE.FIT_UINT32:
					case FREE_IMAGE_TYPE.FIT_INT32:
					case FREE_IMAGE_TYPE.FIT_FLOAT:
					case FREE_IMAGE_TYPE.FIT_DOUBLE:
					case FREE_IMAGE_TYPE.FIT_COMPLEX:
					case FREE_IMAGE_TYPE.FIT_RGB16:
					case FREE_IMAGE_TYPE.FIT_RGBA16:
					case FREE_IMAGE_TYPE.FIT_RGBF:
					case FREE_IMAGE_TYPE.FIT_RGBAF:
						break;
				}
			}
		}

		/// <summary>
		/// Returns 0 to 3, e.g. 10 gives 2 and 12 gives 0.
		/// </summary>
		private static int DistanceToNextFour(int input)
		{
			if (input % 4 == 0)
			{
				return 0;
			}

			return 4 - (input % 4);
		}

		/// <summary>
		/// Patches the tiff tags binary.
		/// </summary>
		/// <param name="rasterImageHeader">The raster image header.</param>
		/// <param name="withSuppData">The with supp data.</param>
		private static void PatchTiffTagsBinary(RasterImageHeader rasterImageHeader, byte[] withSuppData)
		{
			if (rasterImageHeader.PhysicalPixelSizeX != null && rasterImageHeader.PhysicalPixelSizeY != null)
			{
				// The rational is 1000000 / (size * 100000), i.e. 10 / size in mm, which is pixels
				// per cm; e.g. size 0.1 gives 1000000 / 10000 = 100 px/cm. Any remaining fraction
				// of the denominator is cut off by the uint cast.
				var xDpi = new FIURational(1000000, (uint)(rasterImageHeader.PhysicalPixelSizeX * 100000));  // in pix/cm
				// BitConverter uses machine byte order, which is little endian on the platform
				// used here and matches the FreeImage output.
				var xResolutionBytesList = new List<byte>(BitConverter.GetBytes(xDpi.Numerator));
				xResolutionBytesList.AddRange(BitConverter.GetBytes(xDpi.Denominator));
				EvvovikTiffWriter.SetExternalTagValue(withSuppData, XResolutionTag, xResolutionBytesList.ToArray());

				var yDpi = new FIURational(1000000, (uint)(rasterImageHeader.PhysicalPixelSizeY * 100000));  // in pix/cm
				var yResolutionBytesList = new List<byte>(BitConverter.GetBytes(yDpi.Numerator));
				yResolutionBytesList.AddRange(BitConverter.GetBytes(yDpi.Denominator));
				EvvovikTiffWriter.SetExternalTagValue(withSuppData, YResolutionTag, yResolutionBytesList.ToArray());
			}

			// The unit is always set to centimetres, even when no pixel size is known.
			EvvovikTiffWriter.SetInternalTagValue(withSuppData, ResolutionUnitTag, ResolutionUnitCentimeter);
		}

		/// <summary>
		/// Gets the tag value.
		/// </summary>
		/// <param name="tags">The tags.</param>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		/// <exception cref="System.Exception">invalid tag name</exception>
		public static string GetTagValue(List<FreeImageTiffTag> tags, string key)
		{
			// FreeImageTiffTag is compared with its default value because Find returns default,
			// not null, when nothing matches.
			var tag = tags.Find(it => it.TagKey == key);

			if (tag.Equals(default(FreeImageTiffTag)))
			{
				throw new Exception("invalid tag name");
			}

			return tag.TagValue;
		}

		/// <summary>
		/// Sets the tag value.
		/// </summary>
		/// <param name="tags">The tags.</param>
		/// <param name="key">The key.</param>
		/// <param name="data">The data.</param>
		/// <exception cref="System.Exception">invalid tag name</exception>
		private static void SetTagValue(List<FreeImageTiffTag> tags, string key, string data)
		{
			var tag = tags.Find(it => it.TagKey == key);

			if (tag.Equals(default(FreeImageTiffTag)))
			{
				throw new Exception("invalid tag name");
			}

			// The tag is replaced, not edited, and the new copy moves to the end of the list.
			tags.Remove(tag);
			tags.Add(new FreeImageTiffTag(tag.TagID, tag.TagKey, tag.TagType, data));
		}
	}
}
