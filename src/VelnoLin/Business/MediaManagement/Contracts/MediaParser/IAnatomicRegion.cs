/*
 * Parsed template entry naming one anatomic region by an AnatomicRegionName value.
 */
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IAnatomicRegion
    {
        AnatomicRegionName Id { get; set; }
    }
}
