/*
 * Carries a migration state value and a list of error strings as plain properties; it has no logic
 * of its own.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Evvovik.Acquisition.Common.Defines;
using System.Drawing.Imaging;
using Evvovik.Api.AppServices.V2.Types;

namespace Evvovik.EO2RawDataMigration.Dto
{
	#region EO2RawDataMigration_Dto

	public class EO2RawDataMigrationStateDto
		{
			public MigrationStateEnum State { get; set; }
			public List<string> ErrorList { get; set; }
		}

	#endregion

}
