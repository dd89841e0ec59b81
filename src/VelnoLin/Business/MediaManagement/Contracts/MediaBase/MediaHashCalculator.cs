using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Hashes are content identifiers built from a shared hashing helper.
    /// </summary>
    public static class MediaHashCalculator
    {
        /// <summary>
        /// Computes a hash for a media frame. Hashing algorithm is 160 bit-SHA1.
        /// </summary>
        public static string ComputeHash(byte[] data)
        {
            return HashingAlgorithm.ComputeHash(data, HashingAlgorithm.HashAlgorithmType.Sha1);
        }

        /// <summary>
        /// Computes a hash for a volume from the raw volume data buffer in a fast way, by using the central slice only.
        /// </summary>
        /// <param name="volumeHeader">The volume header from which the voxel count is taken.</param>
        /// <param name="volumeData">The total volume data array which is used to compute the hash from.</param>
        public static string ComputeVolumeHash(VolumeHeader volumeHeader, byte[] volumeData)
        {
            // Assumes the buffer holds VoxelCountZ equal slices. A zero count throws
            // DivideByZeroException, and any remainder bytes are ignored.
            var sliceSize = volumeData.Length / volumeHeader.VoxelCountZ;
            // Example: 5 slices of 1000 bytes give slice 2, starting at byte 2000.
            var centreSlice = volumeHeader.VoxelCountZ / 2;
            var imageData = sliceSize * centreSlice;
            var fastData = new byte[sliceSize];
            Array.Copy(volumeData, imageData, fastData, 0, sliceSize);
            return ComputeHash(fastData);
        }
    }
}
