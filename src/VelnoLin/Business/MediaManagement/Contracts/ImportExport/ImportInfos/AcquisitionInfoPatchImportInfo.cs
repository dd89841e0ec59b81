/*
 * Mutable import record pairing raw pixel bytes and their raster header with the Guid of the
 * affected media and a burned-in orientation-marker flag.
 */
using System;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public class AcquisitionInfoPatchImportInfo
	{
		public Guid AffectedMediaGuid { get; set; }
		public bool OrientationMarkersBurnedIn { get; set; }
		public byte[] Pixels { get; set; }
		public RasterImageHeader Header { get; set; }
	}
}
