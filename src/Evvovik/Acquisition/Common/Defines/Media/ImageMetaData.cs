using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines.Media
{
	/// <summary>
	///     MetaData for image media, first defines version. The migration reads it back as
	///     DefinesCurrent.Media.ImageMetaData through XML, so elements keep the names of that class.
	/// </summary>
	[Serializable]
	public class ImageMetaData
	{
		/// <summary> Metadata namespace the records of this type are stored under. </summary>
		public static string NAMESPACE = "ImageMetaData";

		/// <summary> For storage in DB persistent meta key value. </summary>
		public static string METADATA_KEY = "Evvovik.Acquisition.Common.Defines.Media.ImageMetaData";

		public ImageMetaData()
		{
			Version = 1.0;
		}

		[XmlElement(ElementName = "Version")]
		public double Version { get; set; }

		[XmlElement(ElementName = "PixelFormat")]
		public PixelFormat PixelFormat { get; set; }

		[XmlElement(ElementName = "PixelWidth")]
		public int PixelWidth { get; set; }

		[XmlElement(ElementName = "PixelHeight")]
		public int PixelHeight { get; set; }

		[XmlElement(ElementName = "PhysicalPixelSizeX")]
		public double? PhysicalPixelSizeX { get; set; }

		[XmlElement(ElementName = "PhysicalPixelSizeY")]
		public double? PhysicalPixelSizeY { get; set; }

		[XmlElement(ElementName = "AutoCorrFactorX")]
		public double? AutoCorrFactorX { get; set; }

		[XmlElement(ElementName = "AutoCorrFactorY")]
		public double? AutoCorrFactorY { get; set; }

		[XmlElement(ElementName = "BitsPerPixel")]
		public int BitsPerPixel { get; set; }

		[XmlElement(ElementName = "Stride")]
		public int Stride { get; set; }

		[XmlElement(ElementName = "LeftRightDescription")]
		public LeftRightDescriptionType LeftRightDescription { get; set; }

		[XmlElement(ElementName = "AnatomicRegions")]
		public List<AnatomicRegionName> AnatomicRegions;

		[XmlElement(ElementName = "MediaClassification")]
		public MediaClassification MediaClassification;
	}
}
