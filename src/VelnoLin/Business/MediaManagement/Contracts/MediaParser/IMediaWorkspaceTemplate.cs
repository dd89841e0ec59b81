/*
 * One parsed workspace template with its name, version, data order, data sources and zones. Every
 * member is settable, so a parser can fill it in.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IMediaWorkspaceTemplate
    {
        IDataOrder DataOrder { get; set; }

        IList<IDataSource> DataSource { get; set; }

        string Name { get; set; }

        string Version { get; set; }

        IList<IZone> Zones { get; set; }
    }
}
