/*
 * VolumeHeader is a value type that describes a voxel volume: the voxel count and voxel size along
 * X, Y and Z, plus storage bits and data bits per voxel. Its setters are private, so after
 * construction only AdjustNumberOfSlices changes a value, and that value is VoxelCountZ. A static
 * GenericTypeMapper, created in the method marked MapperInitialization, registers version 1 of a
 * map of all eight properties under a type-name string. Mapper stays null until that method runs.
 */
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    public struct VolumeHeader
    {
        private static GenericTypeMapper _mapper;
        private int _voxelCountX;
        private int _voxelCountY;
        private int _voxelCountZ;
        private double _voxelSizeX;
        private double _voxelSizeY;
        private double _voxelSizeZ;
        /// <summary>
        /// The constructor stores BitsPerVoxel and DataBitsPerVoxel as given, with no check between
        /// them and no check on counts or sizes.
        /// </summary>
        private int _bitsPerVoxel;
        private int _dataBitsPerVoxel;

        [Mapper]
        public static GenericTypeMapper Mapper { get { return _mapper; } private set { _mapper = value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public VolumeHeader(int voxelCountX, int voxelCountY, int voxelCountZ, double voxelSizeX, double voxelSizeY,
                            double voxelSizeZ, int bitsPerVoxel, int dataBitsPerVoxel)
            : this()
        {
            VoxelCountX = voxelCountX;
            VoxelCountY = voxelCountY;
            VoxelCountZ = voxelCountZ;
            VoxelSizeX = voxelSizeX;
            VoxelSizeY = voxelSizeY;
            VoxelSizeZ = voxelSizeZ;
            BitsPerVoxel = bitsPerVoxel;
            DataBitsPerVoxel = dataBitsPerVoxel;
        }

        [MapperInitialization]
        private static void InitializeTypeMapper()
        {
            Mapper = new GenericTypeMapper();
            DefineMapV1();
        }

        private static void DefineMapV1()
        {
            // Each Prop call adds one property with the same source and target type, so editing
            // this chain changes what version 1 maps.
            Mapper.DefineMap<VolumeHeader>(1, "VelnoLin.Business.Model.Contracts.MediaBase.VolumeHeader", true)
                  .Prop<int, int>(i => i.VoxelCountX)
                  .Prop<int, int>(i => i.VoxelCountY)
                  .Prop<int, int>(i => i.VoxelCountZ)
                  .Prop<double, double>(i => i.VoxelSizeX)
                  .Prop<double, double>(i => i.VoxelSizeY)
                  .Prop<double, double>(i => i.VoxelSizeZ)
                  .Prop<int, int>(i => i.BitsPerVoxel)
                  .Prop<int, int>(i => i.DataBitsPerVoxel);
        }

        /// <summary>
        /// Adjust number of slices
        /// </summary>
        /// <param name="numberOfSlices">Desired number of slices in the volume</param>
        public void AdjustNumberOfSlices(int numberOfSlices)
        {
            // VolumeHeader is a struct, so calling this on a copy, such as a value read from a
            // property, changes only that copy.
            VoxelCountZ = numberOfSlices;
        }

        public int VoxelCountX { get { return _voxelCountX; } private set { _voxelCountX = value; } }
        public int VoxelCountY { get { return _voxelCountY; } private set { _voxelCountY = value; } }
        public int VoxelCountZ { get { return _voxelCountZ; } private set { _voxelCountZ = value; } }
        public double VoxelSizeX { get { return _voxelSizeX; } private set { _voxelSizeX = value; } }
        public double VoxelSizeY { get { return _voxelSizeY; } private set { _voxelSizeY = value; } }
        public double VoxelSizeZ { get { return _voxelSizeZ; } private set { _voxelSizeZ = value; } }
        public int BitsPerVoxel { get { return _bitsPerVoxel; } private set { _bitsPerVoxel = value; } }
        public int DataBitsPerVoxel { get { return _dataBitsPerVoxel; } private set { _dataBitsPerVoxel = value; } }
    }
}
