using System;
using System.Xml.Serialization;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines.Media
{
	/// <summary>
	///     This class represents the Metadata of Volume Slices.
	/// </summary>
	[Serializable]
	public class VolumeSliceMetaData
	{
		/// <summary> X value of matrix </summary>
		[XmlElement(ElementName = "VoxelCountX")]
		public int VoxelCountX { get; set; }

		/// <summary> Y value of matrix </summary>
		[XmlElement(ElementName = "VoxelCountY")]
		public int VoxelCountY { get; set; }

		/// <summary> Z value of matrix </summary>
		[XmlElement(ElementName = "VoxelCountZ")]
		public int VoxelCountZ { get; set; }

		/// <summary> Voxelsize in X-direction in micro m </summary>
		[XmlElement(ElementName = "VoxelSizeX")]
		public double VoxelSizeX { get; set; }

		/// <summary> Voxelsize in Y-direction in micro m </summary>
		[XmlElement(ElementName = "VoxelSizeY")]
		public double VoxelSizeY { get; set; }

		/// <summary> Voxelsize in Z-direction in micro m </summary>
		[XmlElement(ElementName = "VoxelSizeZ")]
		public double VoxelSizeZ { get; set; }

		/// <summary> This value is a hint how many bits are used to write the pixel value </summary>
		[XmlElement(ElementName = "BitsPerVoxel")]
		public int BitsPerVoxel { get; set; }

		/// <summary> This value represent the count of bits really used to describe the grey value</summary>
		[XmlElement(ElementName = "DataBitsPerVoxel")]
		public int DataBitsPerVoxel { get; set; }

		/// <summary> Number of the first Slice in the VolumeSlice data </summary>
		[XmlElement(ElementName = "VolumeSliceNumber")]
		public int VolumeSliceNumber { get; set; }

		/// <summary> Origin of the volume Coordinates relative to current Sliceposition </summary>
		[XmlElement(ElementName = "OriginX")]
		public double OriginX { get; set; }

		/// <summary> Origin of the volume Coordinates relative to current Sliceposition </summary>
		[XmlElement(ElementName = "OriginY")]
		public double OriginY { get; set; }

		/// <summary> Origin of the volume Coordinates relative to current Sliceposition </summary>
		[XmlElement(ElementName = "OriginZ")]
		public double OriginZ { get; set; }

		/// <summary> rotatation center of the volume X </summary>
		[XmlElement(ElementName = "RotationCenterX")]
		public double RotationCenterX { get; set; }

		/// <summary> rotatation center of the volume Y </summary>
		[XmlElement(ElementName = "RotationCenterY")]
		public double RotationCenterY { get; set; }

		/// <summary> rotatation center of the volume Z </summary>
		[XmlElement(ElementName = "RotationCenterZ")]
		public double RotationCenterZ { get; set; }

		/// <summary> incisal point of the volume X </summary>
		[XmlElement(ElementName = "IncisalPointX")]
		public double IncisalPointX { get; set; }

		/// <summary> incisal point of the volume Y </summary>
		[XmlElement(ElementName = "IncisalPointY")]
		public double IncisalPointY { get; set; }

		/// <summary> incisal point of the volume Z </summary>
		[XmlElement(ElementName = "IncisalPointZ")]
		public double IncisalPointZ { get; set; }
	}
}
