/*
 * Turns a DICOM series on disk into volume data and volume-size figures. A header is built from
 * one slice's imaging group and voxel size, GetVolumeBufferSize sizes a byte buffer from that
 * header, and CopyVolumeSlicesToBuffer fills it slice by slice through GetReader. LoadMiddleSlice
 * returns the raw bytes of a single representative slice. Separately, implant composites are
 * pulled from a reader's composite XML, and DoCalculateMemorySize estimates a volume's byte size
 * from composite XML alone. Unreadable input raises FenterixReadException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using SeriesPathsHolder = Evvovik.MediaImExport.FileImport.Directory.SeriesPathsHolder;

namespace Evvovik.MediaImExport.FileImport.DicomDir
{
	public static class EvvovikVolumeTools
	{
		/// <summary>
		/// Picks index Count / 2, so 5 paths give index 2 and 4 paths also give index 2; an empty
		/// list or any null path is rejected before a file is opened.
		/// </summary>
		static internal byte[] LoadMiddleSlice(String uid, SeriesPathsHolder seriesPathsHolder)
		{
			IList<string> seriesPaths = seriesPathsHolder.GetAllPathsBySeries(uid);

			// no scans?
			if ((seriesPaths.Count == 0) || seriesPaths.Any(it => it == null))
				throw new FenterixReadException("InputEntityNoReadableDataStream");

			using (var sliceReader = new DicomReader(new FileStream(seriesPaths[seriesPaths.Count / 2], FileMode.Open, FileAccess.Read)))
			{
				if (!sliceReader.IsDicomFile())
					throw new FenterixReadException("InputEntityNoReadableDataStream");

				// load slice
				return sliceReader.ByteRawData();
			}
		}

		/// <summary>
		/// All of Columns, Rows, BitsAllocated, BitsStored and a voxel size must be present; the Z
		/// count comes from GetVoxelCountZ.
		/// </summary>
		public static VolumeHeader GetVolumeHeaderFromSlice(DicomReader sliceReader, int numberOfElements)
		{
			double[] voxelSize = CommonImportExportTools.GetVoxelSize(sliceReader);
			DicomImagingGroup imaging = sliceReader.DicomImaging;
			if (voxelSize == null || !imaging.Columns.HasValue || !imaging.Rows.HasValue ||
			    !imaging.BitsAllocated.HasValue || !imaging.BitsStored.HasValue)
				throw new FenterixReadException("InputEntityNoReadableDataStream");

			int voxelCountZ = GetVoxelCountZ(numberOfElements, imaging);

			return new VolumeHeader(
				(int)imaging.Columns.Value, (int)imaging.Rows.Value, voxelCountZ,
				voxelSize[0], voxelSize[1], voxelSize[2],
				(int)imaging.BitsAllocated.Value, (int)imaging.BitsStored.Value);
		}

		public static int GetVolumeBufferSize(VolumeHeader header)
		{
			// One byte per voxel up to 8 bits, otherwise two, computed in int: 512 x 512 x 300 at
			// 16 bits gives 157,286,400 bytes.
			return header.VoxelCountX*header.VoxelCountY*header.VoxelCountZ*(header.BitsPerVoxel <= 8 ? 1 : 2);
		}

		/// <summary>
		/// The caller owns the returned reader and must dispose it.
		/// </summary>
		public static DicomReader GetReader(string path)
		{
			var reader = new DicomReader(new FileStream(path, FileMode.Open, FileAccess.Read));
			if (!reader.IsDicomFile())
				throw new FenterixReadException("InputEntityNoReadableDataStream");

			return reader;
		}

		private static int GetVoxelCountZ(int numberOfElements, DicomImagingGroup imaging)
		{
			// More than one element means one file per slice; a single file must carry its slice
			// count in NumberOfFrames.
			if (numberOfElements > 1)
				return numberOfElements;
			if (imaging.NumberOfFrames.HasValue)
				return imaging.NumberOfFrames.Value;
			throw new FenterixReadException("InputEntityNoReadableDataStream");
		}

		static internal void CopyVolumeSlicesToBuffer(IList<string> paths, byte[] voxelData)
		{
			for (int zSlice = 0; zSlice < paths.Count; zSlice++)
			{
				var reader = GetReader(paths[zSlice]);
				var slice = reader.ByteRawData();
				// Slices land back to back in path order at zSlice * slice.Length, so all slices
				// must share one length and the buffer must hold paths.Count of them.
				slice.CopyTo(voxelData, zSlice * slice.Length);

				reader.Dispose();
			}
		}

		static internal Tuple<string, List<Tuple<byte[], Guid>>> LoadSicatImplant(this DicomReader dicomReader, SeriesPathsHolder seriesPathsHolder)
		{
			var compositeXml = dicomReader.CompositeXml();

			var completeComposites = new XElement("COMPOSITES");
			// Lifts the nested COMPOSITE elements under one new root so DicomDirTools works on a
			// flat document.
			completeComposites.Add(compositeXml.XPathSelectElements("COMPOSITES/COMPOSITES/COMPOSITE"));

			var completeCompositesDocument = new XDocument(new object[] { completeComposites });

			List<XElement> validComponents = DicomDirTools.FindAllComponentsWithValidID(completeCompositesDocument);

			return DicomDirTools.CreateBlobList(completeCompositesDocument, seriesPathsHolder, validComponents);
		}

		static internal long DoCalculateMemorySize(XElement composite)
		{
			if (composite == null)
			{
				return 0;
			}

			var componentsElement = composite.Element("COMPONENTS");

			if (componentsElement == null)
			{
				return 0;
			}

			var componentElement = componentsElement.Element("COMPONENT");

			if (componentElement == null)
			{
				return 0;
			}

			var properties = componentElement.Elements("PROPERTY");

			if (!properties.Any())
			{
				return 0;
			}

			// First throws when no property is named NGDataDescription, unlike the zero returns
			// above.
			var dataProp = properties.First(p => p.Attribute("name") != null && p.Attribute("name").Value == "NGDataDescription");

			var propValue = dataProp.Attribute("value") != null ? dataProp.Attribute("value").Value : null;

			if (propValue == null)
			{
				return 0;
			}

			var element = XDocument.Parse(propValue).Element("FBPParams").Element("LibParams");

			if (element != null)
			{
				long xRes;
				// A missing or unparsable dimension leaves 0, making the whole product 0.
				long.TryParse(element.Element("VolSizeX") != null ? element.Element("VolSizeX").Value : string.Empty,
					NumberStyles.Integer,
					CultureInfo.InvariantCulture, out xRes);

				long yRes;
				long.TryParse(element.Element("VolSizeY") != null ? element.Element("VolSizeY").Value : string.Empty,
					NumberStyles.Integer,
					CultureInfo.InvariantCulture, out yRes);

				long zRes;
				long.TryParse(element.Element("VolSizeZ") != null ? element.Element("VolSizeZ").Value : string.Empty,
					NumberStyles.Integer,
					CultureInfo.InvariantCulture, out zRes);

				var bitsAllocated = element.Element("BitsAllocated");
				if (bitsAllocated != null)
				{
					// For example 400 x 400 x 300 with BitsAllocated 16 gives 2 bytes per voxel
					// and 96,000,000 bytes.
					var bytes = long.Parse(bitsAllocated.Value) > 8 ? 2 : 1;
					return xRes*yRes*zRes*bytes;
				}
				return xRes * yRes * zRes * 2; // fallback to 2 bytes per voxel
			}

			return 0;
		}
	}
}
