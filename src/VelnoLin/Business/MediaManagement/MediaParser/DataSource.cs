/*
 * Groups a data source's list of constraints with the data views that lay out its items.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class DataSource : IDataSource
    {
        public IList<IConstraints> Constraints { get; set; }
        public IDataViews DataViews { get; set; }
    }
}
