/*
 * Pairs the anatomic regions and data types that one data source lists as its constraints.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class Constraints : IConstraints
    {
        public IAnatomicRegions AnatomicRegions { get; set; }
        public IDataTypes DataTypes { get; set; }
    }
}
