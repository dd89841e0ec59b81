/*
 * Template constraint node grouping anatomic regions with media data types.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IConstraints
    {
        IAnatomicRegions AnatomicRegions { get; set; }

        IDataTypes DataTypes { get; set; }
    }
}
