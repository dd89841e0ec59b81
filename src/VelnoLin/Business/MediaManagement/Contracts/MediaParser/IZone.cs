/*
 * Workspace template zone with a title, an X, Y position, a Width and Height, and its own list of
 * data sources.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IZone
    {
        IList<IDataSource> DataSources { get; set; }

        double Height { get; set; }

        string Title { get; set; }

        double Width { get; set; }

        double X { get; set; }

        double Y { get; set; }
    }
}
