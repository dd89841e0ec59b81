/*
 * Order record extended with its own Guid, an optional parent, a timestamp, descriptor data,
 * anatomic regions, a radiology technician, a patient last name and a pregnancy week. Equality is
 * inherited, so two extended orders with the same RequestID compare equal even when their Guids
 * differ.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public class OrderImportInfoExtended : OrderImportInfo
	{
		public Guid Guid { get; set; }
		public Guid? ParentGuid { get; set; }
		public DateTime CreationTimeStamp { get; set; }
		public string? MediaBaseDescriptorLogicalName { get; set; }
		public MediaDescriptorImportInfo? DescriptorInfo { get; set; }
		public List<string> AnatomicRegions { get; set; }
		public UserManagement.Contracts.UserImportInfo? RadiologyTech { get; set; }
		public string PatientLastName { get; set; }
		public int WeekOfPregnancy { get; set; }
	}
}
