using System.Xml.Linq;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff
{
	/// <summary>
	/// Gathers data for the export operation from the <see cref="AcquisitionRawInfo"/>.
	/// </summary>
	public static class AcquisitionRawInfoGatherer
	{
		/// <summary>
		/// Gathers data for the export operation from the <see cref="AcquisitionRawInfo"/>.
		/// </summary>
		/// <param name="acquisitionRawInfo">The acquisition raw information.</param>
		/// <param name="hasLrMarker">Indicator whether or not the LR-Marker is part of the media base model.</param>
		/// <returns>The <see cref="XgAcquisitionData"/> for the export operation.</returns>
		public static XgAcquisitionData GatherXgAcquisitionData(AcquisitionRawInfo acquisitionRawInfo, bool? hasLrMarker)
		{
			// Entries missing from the raw info are passed on as whatever Find returns for them.
			var sw = AcquisitionRawInfoConverter.Find(acquisitionRawInfo, "SW");

			return new XgAcquisitionData(
				AcquisitionRawInfoConverter.Find(acquisitionRawInfo, "XRayParam"),
				AcquisitionRawInfoConverter.Find(acquisitionRawInfo, "AutoCorr"),
				AcquisitionRawInfoConverter.Find(acquisitionRawInfo, "Make"),
				XGSoftwareString.CreateSwStringForClassicExport(sw, false, hasLrMarker),
				AcquisitionRawInfoConverter.Find(acquisitionRawInfo, "HW"),
				CreateExtensionTag(acquisitionRawInfo));
		}

		/// <summary>
		/// Only the three properties found in the raw info are added, so the EXTENSION element may
		/// be empty.
		/// </summary>
		private static XElement CreateExtensionTag(AcquisitionRawInfo acquisitionRawInfo)
		{
			var extension = new XElement("EXTENSION");

			TryAddRawDataToTag("NGDevicePluginData", acquisitionRawInfo, "DEVICEPLUGINDATA", extension);
			TryAddRawDataToTag("NGPostProcessing", acquisitionRawInfo, "POSTPROCESSING", extension);
			TryAddRawDataToTag("NGTypeVerbose", acquisitionRawInfo, "NGTypeVerbose", extension);

			return extension;
		}

		/// <summary>
		/// The raw value is stored in a data attribute of an element named by xmlName.
		/// </summary>
		private static void TryAddRawDataToTag(string rawInfoName, AcquisitionRawInfo acquisitionRawInfo, string xmlName, XContainer parentTag)
		{
			var rawInfo = AcquisitionRawInfoConverter.Find(acquisitionRawInfo, rawInfoName);
			if (rawInfo != null)
				parentTag.Add(new XElement(xmlName, new XAttribute("data", rawInfo)));
		}
	}
}
