/*
 * Template data source node holding a list of constraints and its data views.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IDataSource
    {
        IList<IConstraints> Constraints { get; set; }

        IDataViews DataViews { get; set; }
    }
}
