using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Provides information about a 3D volumetric image.
	/// </summary>
	public class VolumeHeaderInfo
	{
		/// <summary>
		/// Copies the header values as-is; no range checks are made on counts or sizes.
		/// </summary>
		internal VolumeHeaderInfo(VolumeHeader fenterixVolumeHeader)
		{
			VoxelCountX = fenterixVolumeHeader.VoxelCountX;
			VoxelCountY = fenterixVolumeHeader.VoxelCountY;
			VoxelCountZ = fenterixVolumeHeader.VoxelCountZ;
			VoxelSizeX = fenterixVolumeHeader.VoxelSizeX;
			VoxelSizeY = fenterixVolumeHeader.VoxelSizeY;
			VoxelSizeZ = fenterixVolumeHeader.VoxelSizeZ;
			BitsPerVoxel = fenterixVolumeHeader.BitsPerVoxel;
			// Read separately from BitsPerVoxel, since it may be smaller when voxels carry padding
			// bits.
			DataBitsPerVoxel = fenterixVolumeHeader.DataBitsPerVoxel;
		}

		/// <summary>
		/// Gets a value indicating the total number of voxels in X direction for the image.
		/// </summary>
		public int VoxelCountX { get; private set; }

		/// <summary>
		/// Gets a value indicating the total number of voxels in Y direction for the image.
		/// </summary>
		public int VoxelCountY { get; private set; }

		/// <summary>
		/// Gets a value indicating the total number of voxels in Z direction for the image.
		/// </summary>
		public int VoxelCountZ { get; private set; }

		/// <summary>
		/// Gets a value indicating the voxel size in X direction.
		/// </summary>
		public double VoxelSizeX { get; private set; }

		/// <summary>
		/// Gets a value indicating the voxel size in Y direction.
		/// </summary>
		public double VoxelSizeY { get; private set; }

		/// <summary>
		/// Gets a value indicating the voxel size in Z direction.
		/// </summary>
		public double VoxelSizeZ { get; private set; }

		/// <summary>
		/// Gets the grayscale resolution (number of bits per voxel).
		/// </summary>
		public int BitsPerVoxel { get; private set; }

		/// <summary>
		/// Gets the number of bits used per voxel containing real data. 
		/// The remaining bits (BitsPerVoxel minus DataBitsPerVoxel) are either 0 or padding.
		/// </summary>
		public int DataBitsPerVoxel { get; private set; }

		/// <summary>
		/// Gets the number of bytes used per voxel.
		/// </summary>
		public int BytesPerVoxel => (BitsPerVoxel + 7) / 8;
	}
}
