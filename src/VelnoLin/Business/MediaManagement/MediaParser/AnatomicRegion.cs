/*
 * Holds one anatomic region entry of a template's constraints, identified by an AnatomicRegionName
 * value.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class AnatomicRegion : IAnatomicRegion
    {
        public AnatomicRegionName Id { get; set; }
    }
}
