using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.MediaStorage;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff
{
	/// <summary>
	/// Gathers data for the export operation from the S42 acquisition-info.
	/// </summary>
	public static class AcquisitionInfoS42Gatherer
		{
			/// <summary>
			/// Gathers data for the export operation.
			/// </summary>
			/// <param name="acquisitionInfo">The acquisition info.</param>
			/// <param name="mediaBaseModel">The media base model.</param>
			/// <param name="hasLrMarker">Indicator whether or not the LR-Marker is part of the <see cref="IMediaBaseModel"/>.</param>
			/// <returns>The <see cref="XgAcquisitionData"/> for the export operation.</returns>
			public static XgAcquisitionData GatherXgAcquisitionData(AcquisitionInfoS42 acquisitionInfo, IMediaBaseModel mediaBaseModel, bool? hasLrMarker)
			{
				// AutoCal is scaled by 1000 and rounded to a whole number, e.g. 0.0425 gives "V,1
				// C,43"; when it has no value, null is passed.
				var autoCal = acquisitionInfo.AutoCal.HasValue ? $"V,1 C,{acquisitionInfo.AutoCal.Value*1000d:F0}" : null;

				return new XgAcquisitionData(
					CommonLoadSaveTools.GetXRayParams(acquisitionInfo),
					autoCal,
					"Evvovik",
					VelnoLin.Tools.MediaFileIO.XGSoftwareString.CreateSwStringForS4Export(hasLrMarker),
					mediaBaseModel.AcquisitionInfo.General.Hardware ?? string.Empty,
					new XElement("EXTENSION"));
			}
		}
}
