/*
 * Extension methods that read voxel data from a volume model stored as a stack of Z slices split
 * evenly into chunks, where each chunk buffer is fetched by index through GetChunkBuffer.
 * CreateHistogram and GetVoxel both derive slices per chunk as VoxelCountZ / ChunkCount and
 * address a voxel by slice-in-chunk, row and column. GetVoxelIndex converts a position in
 * coordinates centred on the volume into integer voxel indices. GetIntersectionPointsWithPlane
 * casts a ray along each of the twelve box edges and passes every hit to AddCornerPoint, which
 * keeps it only if it lies inside the extent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using Assertion = VelnoLin.Infrastructure.Core.Assertions.Assertion;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;
using Evvovik.Quatato.Utilities;

namespace VelnoLin.Business.MediaManagement.Processing
{
    public static class VolumeExtensions
    {
        /// <summary>
        /// Builds a 256-bin histogram by sampling every samplingDensity-th voxel along X and Y, and
        /// every samplingDensity-th slice within each chunk, reading each chunk buffer at most
        /// once.
        /// </summary>
        public static uint[] CreateHistogram(this IVolumeModel volumeModel, int samplingDensity)
        {
            Assertion.NotNull(volumeModel, () => volumeModel);
            int voxelCountX = volumeModel.VoxelCountX;
            int voxelCountY = volumeModel.VoxelCountY;
            int voxelCountZ = volumeModel.VoxelCountZ;
            int chunkCount = volumeModel.ChunkCount;
            ArgumentAssert.InRange(0, Math.Min(voxelCountX, Math.Min(voxelCountY, voxelCountZ)), samplingDensity, "Provided sampling density exceeds smallest dimension");
            int slicesPerChunk = voxelCountZ / volumeModel.ChunkCount;
            // The sample width comes from BitsPerVoxel: up to 8 bits is one byte, anything wider
            // is read as two bytes.
            int bytesPerSample = 1;
            if (volumeModel.BitsPerVoxel <= 8)
            {
                bytesPerSample = 1;
            }
            else
            {
                bytesPerSample = 2;
            }
            uint[] histogram = new uint[256];
            int chunkIndex = 0;
            // The outer index only decides when the next chunk is read. For example, with
            // VoxelCountZ=8, two chunks of 4 slices and samplingDensity=3: i=0 reads chunk 0, i=3
            // is below 4 and is skipped, and i=6 reads chunk 1.
            for (int i = 0; i < voxelCountZ; i += samplingDensity)
            {
                if (chunkIndex >= chunkCount)
                {
                    break;
                }
                if (i < chunkIndex * slicesPerChunk)
                {
                    continue;
                }
                byte[] chunkBuffer = volumeModel.GetChunkBuffer(chunkIndex);
                // Slice sampling restarts at 0 inside every chunk rather than continuing the
                // global step.
                for (int k = 0; k < slicesPerChunk; k += samplingDensity)
                {
                    for (int m = 0; m < voxelCountY; m += samplingDensity)
                    {
                        for (int l = 0; l < voxelCountX; l += samplingDensity)
                        {
                            switch (bytesPerSample)
                            {
                            case 1:
                                // An 8-bit value indexes its bin directly.
                                histogram[chunkBuffer[l + (m * voxelCountX + k * voxelCountX * voxelCountY)]]++;
                                break;
                            case 2:
                                // The 16-bit value is shifted right by 4, so a 12-bit value such
                                // as 4095 falls in bin 255 and 16 lands in bin 1.
                                histogram[BitConverter.ToUInt16(chunkBuffer, (l + (m * voxelCountX + k * voxelCountX * voxelCountY)) * bytesPerSample) >> 4]++;
                                break;
                            }
                        }
                    }
                }
                // Stopping at chunkCount bounds the number of chunk reads even when i is still below
                // voxelCountZ.
                chunkIndex++;
            }
            return histogram;
        }

        public static byte[] GetVoxel(this IVolumeModel volumeModel, Triangle voxelIndex)
        {
            int slicesPerChunk = volumeModel.VoxelCountZ / volumeModel.ChunkCount;
            // Integer division picks the chunk. For example, with 4 slices per chunk, Z=6 is in
            // chunk 1 at slice 2.
            int chunkIndex = voxelIndex.Z / slicesPerChunk;
            // This is the byte offset inside the chunk, using slice-in-chunk, row and column. For
            // example, with 4x3 voxels, 2 bytes each, and Z%slicesPerChunk=1, Y=2, X=3, the offset is (12 +
            // 8) * 2 + 6 = 46.
            int sourceIndex = (voxelIndex.Z % slicesPerChunk * volumeModel.VoxelCountX * volumeModel.VoxelCountY + voxelIndex.Y * volumeModel.VoxelCountX) * volumeModel.BytesPerVoxel + voxelIndex.X * volumeModel.BytesPerVoxel;
            // The caller gets a new array of BytesPerVoxel bytes copied out of the chunk, not a
            // view into the chunk buffer.
            byte[] voxel = new byte[volumeModel.BytesPerVoxel];
            Array.Copy(volumeModel.GetChunkBuffer(chunkIndex), sourceIndex, voxel, 0, volumeModel.BytesPerVoxel);
            return voxel;
        }

        public static Triangle GetVoxelIndex(this IVolumeModel volumeModel, double x, double y, double z)
        {
            // Dividing by the voxel size and adding half the count moves the origin from the
            // volume centre to its corner. For example, with 100 voxels of size 0.5, x=-25 gives
            // 0.
            double voxelX = x / volumeModel.VoxelSizeX + (double)volumeModel.VoxelCountX / 2.0;
            double voxelY = y / volumeModel.VoxelSizeY + (double)volumeModel.VoxelCountY / 2.0;
            double voxelZ = z / volumeModel.VoxelSizeZ + (double)volumeModel.VoxelCountZ / 2.0;
            // A position exactly on the far face gives voxelX equal to the count, such as x=25
            // giving 100, and is clamped to the last index, 99. The int cast truncates toward
            // zero, so values just below 0 also become index 0.
            int indexX = voxelX.AlmostEqual((float)volumeModel.VoxelCountX) ? (volumeModel.VoxelCountX - 1) : (int)voxelX;
            int indexY = voxelY.AlmostEqual((float)volumeModel.VoxelCountY) ? (volumeModel.VoxelCountY - 1) : (int)voxelY;
            int indexZ = voxelZ.AlmostEqual((float)volumeModel.VoxelCountZ) ? (volumeModel.VoxelCountZ - 1) : (int)voxelZ;
            // Any index still outside the grid after clamping is rejected with an exception, not
            // clamped.
            if (indexX < 0 || indexX >= volumeModel.VoxelCountX || indexY < 0 || indexY >= volumeModel.VoxelCountY || indexZ < 0 || indexZ >= volumeModel.VoxelCountZ)
            {
                throw new FenterixInvalidArgumentException("Position is outside volume extent : " + x + ", " + y + ", , " + z);
            }
            return new Triangle(indexX, indexY, indexZ);
        }

        public static List<Point3D> GetIntersectionPointsWithPlane(this IVolumeModel volume, OrientedPlane plane)
        {
            Rect3D extent = volume.Extent;
            // These four corners of a box centred on the origin each touch three edges, so the
            // twelve rays below run along all twelve box edges.
            Point3D rayPoint = new Point3D((0.0 - extent.SizeX) / 2.0, (0.0 - extent.SizeY) / 2.0, (0.0 - extent.SizeZ) / 2.0);
            Point3D rayPoint2 = new Point3D((0.0 - extent.SizeX) / 2.0, extent.SizeY / 2.0, extent.SizeZ / 2.0);
            Point3D rayPoint3 = new Point3D(extent.SizeX / 2.0, (0.0 - extent.SizeY) / 2.0, extent.SizeZ / 2.0);
            Point3D rayPoint4 = new Point3D(extent.SizeX / 2.0, extent.SizeY / 2.0, (0.0 - extent.SizeZ) / 2.0);
            List<Point3D> list = new List<Point3D>();
            // Hits are kept only when the extent contains them, so a ray meeting the plane beyond
            // the end of its edge is dropped.
            Func<Point3D, bool> inSide = extent.Contains;
            try
            {
                AddCornerPoint(rayPoint, new Vector3D(0.0, 0.0, 1.0), plane, list, inSide);
                AddCornerPoint(rayPoint, new Vector3D(0.0, 1.0, 0.0), plane, list, inSide);
                AddCornerPoint(rayPoint, new Vector3D(1.0, 0.0, 0.0), plane, list, inSide);
                AddCornerPoint(rayPoint2, new Vector3D(0.0, 0.0, -1.0), plane, list, inSide);
                AddCornerPoint(rayPoint2, new Vector3D(0.0, -1.0, 0.0), plane, list, inSide);
                AddCornerPoint(rayPoint2, new Vector3D(1.0, 0.0, 0.0), plane, list, inSide);
                AddCornerPoint(rayPoint3, new Vector3D(0.0, 0.0, -1.0), plane, list, inSide);
                AddCornerPoint(rayPoint3, new Vector3D(0.0, 1.0, 0.0), plane, list, inSide);
                AddCornerPoint(rayPoint3, new Vector3D(-1.0, 0.0, 0.0), plane, list, inSide);
                AddCornerPoint(rayPoint4, new Vector3D(0.0, 0.0, 1.0), plane, list, inSide);
                AddCornerPoint(rayPoint4, new Vector3D(0.0, -1.0, 0.0), plane, list, inSide);
                AddCornerPoint(rayPoint4, new Vector3D(-1.0, 0.0, 0.0), plane, list, inSide);
                return list;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                // The exception is logged, then rethrown with throw; so the original stack trace
                // is preserved.
                throw;
            }
        }

        private static void AddCornerPoint(Point3D rayPoint, Vector3D rayDir, OrientedPlane plane, ICollection<Point3D> cornerPoints, Func<Point3D, bool> inSide)
        {
            // A point is added only when RayPlane reports an intersection and the point passes the
            // inside test. The ray parameter is not used.
            if (Intersectiond.RayPlane(rayPoint, rayDir, plane.P, plane.DirN, out Point3D intersectionPoint, out double rayParameter) && inSide(intersectionPoint))
            {
                cornerPoints.Add(intersectionPoint);
            }
        }
    }
}
