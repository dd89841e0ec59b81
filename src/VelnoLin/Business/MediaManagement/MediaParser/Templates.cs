/*
 * Holds the result of one parse: workspace templates and zone templates in document order, plus
 * the file's creation timestamp.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class Templates : ITemplates
    {
		public IList<IMediaWorkspaceTemplate> MediaWorkspaceTemplates { get; set; }
		public IList<IZoneTemplate> ZoneTemplates { get; set; }

		public DateTime CreateTimeStamp { get; set; }
	}
}
