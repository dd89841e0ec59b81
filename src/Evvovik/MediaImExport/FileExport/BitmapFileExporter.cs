using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using System.IO;
using FreeImageAPI;


namespace Evvovik.MediaImExport.FileExport
{
	/// <summary>
	///   Exporter for bitmap files.
	/// </summary>
	public class BitmapFileExporter : IRasterImageFileExporter
	{
		/// <summary>
		///   Gets the file formats supporter by this exporter.
		/// </summary>
		/// <returns>A list containing the supported formats.</returns>
		public List<CodecFileFormat> GetSupportedFileFormats()
		{
			return new List<CodecFileFormat>
			{
				new CodecFileFormat(new Guid("8E2411E0-1B5E-4971-AC2D-C4C1E2432F73"), "BMP", ".bmp"),
				new CodecFileFormat(new Guid("81C65DDB-7573-4588-9A1F-277291B98BAC"), "PNG", ".png"),
				new CodecFileFormat(new Guid("2668DCCA-D931-4C32-BDE9-03BFE237BBED"), "JPEG", ".jpg")
			};
		}

		/// <summary>
		///   Exports a bitmap to a stream.
		/// </summary>
		/// <param name="pixelData">The pixel data.</param>
		/// <param name="rasterImageHeader">The bitmap header.</param>
		/// <param name="formatKey">The file format (use one of the extensions in GetSupportedFileFormats).</param>
		/// <param name="mediaBaseModel">Not used for bitmap images.</param>
		/// <param name="anonymize">if set to <c>true</c> the patient data must be anonymized (e.g. birthdate).</param>
		/// <returns>A stream containing the exported data.</returns>
		public Stream Export(byte[] pixelData, RasterImageHeader rasterImageHeader, string formatKey, IMediaBaseModel mediaBaseModel,
		                     bool anonymize)
		{
			Assertion.NotNull(pixelData, () => pixelData);

			// FreeImageWriter receives a copy of the pixel array.
			using (FreeImageBitmap bitmap = FreeImageWriter.SetRasterImageDataAndHeader(pixelData.ToArray(), rasterImageHeader))
			{
				// 16-bit data is converted to an 8-bit bitmap first, since the target formats are
				// saved from FIT_BITMAP here; the true argument asks FreeImage to scale values
				// linearly.
				if (rasterImageHeader.Format.BitsPerPixel == 16)
				{
					bitmap.ConvertType(FREE_IMAGE_TYPE.FIT_BITMAP, true);
				}

				// The caller owns the returned stream; it is rewound so it reads from the start.
				var stream = new MemoryStream();
				bitmap.Save(stream, GetFreeImageFormat(formatKey));
				stream.Position = 0;
				return stream;
			}
		}

		/// <summary>
		/// Accepts an extension with or without a dot, in any case; e.g. "PNG" becomes ".png". TIFF
		/// is mapped although GetSupportedFileFormats does not list it.
		/// </summary>
		private static FREE_IMAGE_FORMAT GetFreeImageFormat(string fileFormat)
		{
			if (string.IsNullOrEmpty(fileFormat))
				throw new FenterixEncodeException("Input image format is not supported");

			fileFormat = fileFormat.ToLower();
			if (!fileFormat.StartsWith("."))
			{
				fileFormat = "." + fileFormat;
			}
			switch (fileFormat)
			{
				case ".jpeg":
				case ".jpg":
					return FREE_IMAGE_FORMAT.FIF_JPEG;
				case ".bmp":
					return FREE_IMAGE_FORMAT.FIF_BMP;
				case ".png":
					return FREE_IMAGE_FORMAT.FIF_PNG;
				case ".tif":
				case ".tiff":
					return FREE_IMAGE_FORMAT.FIF_TIFF;
				default:
					throw new FenterixEncodeException("Input image format is not supported");
			}
		}
	}
}
