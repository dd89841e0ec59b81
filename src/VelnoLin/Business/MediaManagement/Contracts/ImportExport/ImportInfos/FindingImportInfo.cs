/*
 * Mutable import record of one finding: responsible doctor, associated media Guid, description,
 * creation time and anatomic regions held as a single string.
 */
using System;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public class FindingImportInfo
	{
		public UserImportInfo ResponsibleDoctor { get; set; }
		public Guid AssociatedMedia { get; set; }
		public string Description { get; set; }
		public DateTime CreationTimeStamp { get; set; }
		public string AnatomicRegions { get; set; }
	}
}
