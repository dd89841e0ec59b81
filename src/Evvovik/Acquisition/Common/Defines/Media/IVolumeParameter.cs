/*
 * Describes a volume as voxel counts along X, Y and Z, the size of each voxel, an origin array and
 * an integer completion flag.
 */
namespace Evvovik.Acquisition.Common.Defines.Media
{
    public interface IVolumeParameter
    {
        int VolSizeX { get; set; }

        int VolSizeY { get; set; }

        int VolSizeZ { get; set; }

        double VoxelSizeX { get; set; }

        double VoxelSizeY { get; set; }

        double VoxelSizeZ { get; set; }

        double[] Origin { get; set; }

        int Complete { get; set; }
    }
}
