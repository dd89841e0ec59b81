/*
 * Parsed template node wrapping a settable list of anatomic regions.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IAnatomicRegions
    {
        IList<IAnatomicRegion> AnatomicRegionList { get; set; }
    }
}
