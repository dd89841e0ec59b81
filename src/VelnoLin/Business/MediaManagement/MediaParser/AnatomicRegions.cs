/*
 * Wraps a list of anatomic regions so constraints can hold them as one object.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class AnatomicRegions : IAnatomicRegions
    {
        public IList<IAnatomicRegion> AnatomicRegionList{ get; set; }
    }
}
