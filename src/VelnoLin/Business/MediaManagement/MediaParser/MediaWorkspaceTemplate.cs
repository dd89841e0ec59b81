/*
 * Root of the parsed template model: a named, versioned template holding its list of data sources,
 * its zones and one data order, all set through plain properties with no checks.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class MediaWorkspaceTemplate : IMediaWorkspaceTemplate
    {
        public IList<IDataSource> DataSource { get; set; }
        public IList<IZone> Zones { get; set; }
        public IDataOrder DataOrder { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
