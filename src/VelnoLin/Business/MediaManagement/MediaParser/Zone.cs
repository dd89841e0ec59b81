/*
 * Plain data holder for a zone: its data sources, title, position and size. Nothing is
 * initialized, so DataSources is null until a caller assigns a list.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class Zone : IZone
    {
        #region Properties
        public IList<IDataSource> DataSources { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public string Title { get; set; }
        #endregion
    }
}
