using System.IO;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff
{
	/// <summary>
	/// Gathers data for the export operation from the <see cref="DicomRawInfo"/>.
	/// </summary>
	public static class DicomRawInfoGatherer
	{
		/// <summary>
		/// Gathers data for the export operation.
		/// </summary>
		/// <param name="dicomRawInfo">The dicom raw information.</param>
		/// <param name="hasLrMarker">Indicator whether or not the LR-Marker is part of the media base model.</param>
		/// <returns>The <see cref="XgAcquisitionData"/> for the export operation.</returns>
		public static XgAcquisitionData GatherXgAcquisitionData(DicomRawInfo dicomRawInfo, bool? hasLrMarker)
		{
			// The stored DICOM header bytes are read from memory; the reader and its stream are
			// disposed before this method returns.
			using (var reader = new DicomReader(new MemoryStream(dicomRawInfo.DicomHeader)))
			{
				var imageXml = reader.ImageXml();
				// Casting a missing attribute to string gives null rather than throwing.
				var sw = (string) imageXml.Attribute("sw");

				return new XgAcquisitionData(
					(string) imageXml.Attribute("xrayp"),
					(string) imageXml.Attribute("autcr"),
					(string) imageXml.Attribute("make"),
					XGSoftwareString.CreateSwStringForClassicExport(sw, true, hasLrMarker),
					(string) imageXml.Attribute("hw"),
					CreateExtensionTag(imageXml));
			}
		}

		private static XElement CreateExtensionTag(XContainer imageXml)
		{
			var properties = imageXml.Elements("PROPERTY").ToList();
			var extension = new XElement("EXTENSION");

			TryAddPropertyDataToTag("NGDevicePluginData", properties, "DEVICEPLUGINDATA", extension);
			TryAddPropertyDataToTag("NGPostProcessing", properties, "POSTPROCESSING", extension);
			TryAddPropertyDataToTag("NGTypeVerbose", properties, "NGTypeVerbose", extension);

			return extension;
		}

		/// <summary>
		/// SingleOrDefault throws if more than one property has the same name; a property that is
		/// absent, or that has no value, adds no element.
		/// </summary>
		private static void TryAddPropertyDataToTag(string imagePropertyName, System.Collections.Generic.IEnumerable<XElement> imageProperties, string xmlName, XContainer parentTag)
		{
			var data = imageProperties
				.Where(it => (string) it.Attribute("name") == imagePropertyName)
				.Select(it => (string) it.Attribute("value"))
				.SingleOrDefault();

			if (data != null)
				parentTag.Add(new XElement(xmlName, new XAttribute("data", data)));
		}
	}
}
