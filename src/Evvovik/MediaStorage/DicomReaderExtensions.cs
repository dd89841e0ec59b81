/*
 * Turns the pixel data and imaging attributes of a DICOM reader into a byte array and a
 * RasterImageHeader. It returns null when columns, rows or bits allocated are missing. RGB data is
 * swapped in place to BGR and labelled Bgr24; everything else is treated as grayscale. Pixel
 * spacing comes from the imager spacing if present, otherwise from the plain pixel spacing.
 */
using System;
using System.Windows.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;

namespace Evvovik.MediaStorage
{
	public static class DicomReaderExtensions
	{
		public static Tuple<byte[], RasterImageHeader> GetRasterImageDataAndHeader(this DicomReader dicomReader, bool loadRaw)
		{
			if (dicomReader.DicomImaging.Columns.HasValue && dicomReader.DicomImaging.Rows.HasValue && dicomReader.DicomImaging.BitsAllocated.HasValue)
			{
				ushort width = dicomReader.DicomImaging.Columns.Value;
				ushort height = dicomReader.DicomImaging.Rows.Value;
				byte[] pixelData;
				PixelFormat localPixelFormat;
				double? localPixelSpacingColumnDistanceInMM = null;
				double? localPixelSpacingRowDistanceInMM = null;
				if (loadRaw)
				{
					// loadRaw chooses between the reader's raw byte data and its processed image
					// bytes.
					pixelData = dicomReader.ByteRawData();
				}
				else
				{
					pixelData = dicomReader.ByteImage();
				}

                if (dicomReader.DicomImaging.PhotometricInterpretation == DicomImagingGroup.Photometric_Interpretation.RGB.ToString())
                {
                    // When SamplesPerPixel is absent, 3 samples per pixel are assumed.
                    var samplesPerPixel = !dicomReader.DicomImaging.SamplesPerPixel.HasValue ? 3 : dicomReader.DicomImaging.SamplesPerPixel.Value;
                    if (pixelData != null && samplesPerPixel > 0)
                    {
                        // invert to expected bgr
                        long sampleCount = Math.Min((long)width * height * samplesPerPixel, pixelData.Length);
                        // The loop swaps the first and last sample of each pixel. It is bounded by
                        // the smaller of the expected count and the buffer length, so a short
                        // buffer is not overrun and a trailing partial pixel is left alone. For
                        // example, a 2×1 image with 3 samples gives 6 samples, and indices 0↔2 and
                        // 3↔5 are swapped.
                        for (int i = samplesPerPixel, index = 0; index + samplesPerPixel <= sampleCount; index += samplesPerPixel)
                        {
                            byte temp = pixelData[index];
                            pixelData[index] = pixelData[index + (samplesPerPixel - 1)];
                            pixelData[index + (samplesPerPixel - 1)] = temp;
                        }
                    }
                    // Bgr24 is set whatever the real sample count is, even when the samples per
                    // pixel differ from 3.
                    localPixelFormat = PixelFormats.Bgr24;
                }
                else // assume gray
				{
					// 16 bits allocated gives Gray16; any other value gives Gray8.
					localPixelFormat = dicomReader.DicomImaging.BitsAllocated.Value == 16 ? PixelFormats.Gray16 : PixelFormats.Gray8;
				}


				// Imager spacing takes priority over pixel spacing. In both, index 0 is the row
				// distance and index 1 the column distance, and with neither present both spacings
				// stay null.
				if (dicomReader.DicomImaging.ImagerPixelSpacing != null)
				{
					localPixelSpacingRowDistanceInMM = dicomReader.DicomImaging.ImagerPixelSpacing[0];
					localPixelSpacingColumnDistanceInMM = dicomReader.DicomImaging.ImagerPixelSpacing[1];
				}
				else if (dicomReader.DicomImaging.PixelSpacing != null)
				{
					localPixelSpacingRowDistanceInMM = dicomReader.DicomImaging.PixelSpacing[0]; //PixelSpacingDistanceInMM.Row
					localPixelSpacingColumnDistanceInMM = dicomReader.DicomImaging.PixelSpacing[1]; // PixelSpacingDistanceInMM.Column
				}

				return new Tuple<byte[], RasterImageHeader>(pixelData, new RasterImageHeader(width, height,
					localPixelFormat, localPixelSpacingColumnDistanceInMM, localPixelSpacingRowDistanceInMM));
			}
			return null;
		}
	}
}
