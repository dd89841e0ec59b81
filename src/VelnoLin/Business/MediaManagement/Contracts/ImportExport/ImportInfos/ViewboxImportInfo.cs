/*
 * Mutable import records for one viewbox: a frame rectangle in doubles, an anatomic region, a
 * descriptor name, an order position, an optional sensor rotation and the associated image Guid.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public class ViewboxImportInfo
	{
		public ViewboxRectImportInfo Frame { get; set; }
		public string AnatomicRegion { get; set; }
		public string MediaDescriptorLogicalName { get; set; }
		public int OrderPosition { get; set; }
		public int? SensorRotation { get; set; }
		public Guid AssociatedImageGuid { get; set; }
	}


	public class ViewboxRectImportInfo
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
	}
}
