using System;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using Evvovik.Acquisition.Common.Defines;
using System.Collections.Generic;
using Evvovik.Acquisition.Common.Defines.Media;

namespace Evvovik.Acquisition.Common.DefinesCurrent.Media
{
	/// <summary>
	/// MetaData for image media.
	/// </summary>
	/// <remarks>
	/// </remarks>
	[Serializable]
	public class ImageMetaData
	{
		/// <summary>
		/// This is a public static field that is not readonly, so any code can reassign it. The
		/// value matches the type's own namespace, not the DefinesCurrent namespace it lives in.
		/// </summary>
		public static string METADATA_KEY = "Evvovik.Acquisition.Common.Defines.Media.ImageMetaData";

		/// <summary>
		/// Default Contructor
		/// </summary>
		public ImageMetaData()
		{
			// Newly built objects always report version 2.0. When XML is read, the stored Version
			// element overrides this value.
			Version = 2.0;
		}

		/// <summary>
		/// Version of the ImageMetaData
		/// </summary>
		[XmlElement(ElementName = "Version")]
		public double Version {get; set;}

		/// <summary>
		/// The MigratedFromVersion indicates the actual defines version before migration to current defines version
		/// </summary>
		[XmlElement(ElementName = "MigratedFromVersion")]
		public double? MigratedFromVersion { get; set; }

		/// <summary>
		/// The PixelFormat format of the bitmap used in the intraoral device.
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "PixelFormat")]
		public PixelFormat PixelFormat {get; set;}

		/// <summary>
		/// The PixelWidth is the width of the image.
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "PixelWidth")]
		public int PixelWidth {get; set;}

		/// <summary>
		/// The PixelHeight is the height of the image.
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "PixelHeight")]
		public int PixelHeight {get; set;}

		/// <summary>
		/// The PhysicalPixelSizeX is the physical size of a pixel.
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "PhysicalPixelSizeX")]
		public double? PhysicalPixelSizeX {get; set;}

		/// <summary>
		/// The PhysicalPixelSizeY is the physical size of a pixel.
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "PhysicalPixelSizeY")]
		public double? PhysicalPixelSizeY {get; set;}

		/// <summary>
		/// The AutoCorrFactorX maps the pixels to mm based on the collimator position detected when the image was taken.
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "AutoCorrFactorX")]
		public double? AutoCorrFactorX {get; set;}

		/// <summary>
		/// The AutoCorrFactorY maps the pixels to mm based on the collimator position detected when the image was taken.
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "AutoCorrFactorY")]
		public double? AutoCorrFactorY {get; set;}

		/// <summary>
		/// The BitsPerPixel indicates how many bits are used to build one pixel.
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "BitsPerPixel")]
		public int BitsPerPixel {get; set;}

		/// <summary>
		/// The Stride is the byte width of a bitmap row (width * #bits per pixel / 8).
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "Stride")]
		public int Stride {get; set;}

		/// <summary>
		/// A left right description of image
		/// </summary>
		/// <remarks>
		/// </remarks>
		[XmlElement(ElementName = "LeftRightDescription")]
		public LeftRightDescriptionType LeftRightDescription {get; set;}

		/// <summary>
		/// Collection of anatomic regions depicted in given image.
		/// </summary>
		[XmlElement(ElementName = "AnatomicRegions")]
		public System.Collections.Generic.List<Evvovik.Acquisition.Common.Defines.Media.AnatomicRegionName> AnatomicRegions;

		/// <summary>
		/// Lazily creates the list so the first region can be added even when AnatomicRegions is
		/// null. Duplicates are not filtered, so the same region added twice appears twice.
		/// </summary>
		public void AddAnatomicRegion(AnatomicRegionName anatomicRegion)
		{
			// The catch only rethrows, so any exception from the list reaches the caller
			// unchanged.
			try
			{
				if (null == AnatomicRegions)
				{
					AnatomicRegions = new List<Evvovik.Acquisition.Common.Defines.Media.AnatomicRegionName>();
				}

				AnatomicRegions.Add(anatomicRegion);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Classification of media
		/// </summary>
		[XmlElement(ElementName = "MediaClassification")]
		public MediaClassification MediaClassification;
	}
}
