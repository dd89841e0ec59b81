/*
 * Mutable import records of a viewset: its total size as a width–height pair of doubles, its list
 * of viewboxes, an associated descriptor name and FmxScanGuid.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public class ViewsetImportInfo
	{
		public ViewsetSizeImportInfo TotalSize { get; set; }
		public List<ViewboxImportInfo> ViewBoxes { get; set; }
		public string AssociatedMediaDescriptorName { get; set; }
		public Guid FmxScanGuid { get; set; }
	}

	public class ViewsetSizeImportInfo
	{ 
		public double Width { get; set;}
		public double Height { get; set;}
	}
}
