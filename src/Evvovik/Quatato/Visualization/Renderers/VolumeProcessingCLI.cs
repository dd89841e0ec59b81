using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.Renderers
{
    /// <summary>
    /// Image computations on a volume, in the volume's model coordinates (millimetres, origin at the volume's
    /// centre, as in VolumeWorldToVoxelTransform).
    /// </summary>
    public class VolumeProcessingCLI
    {
        private readonly SliceImage3DUShortCli m_Volume;

        public VolumeProcessingCLI(SliceImage3DUShortCli volume)
        {
            m_Volume = volume ?? throw new ArgumentNullException(nameof(volume));
        }

        /// <summary>
        /// Samples the rectangle p, p + u, p + v (model coordinates) into an image with resolution.X millimetres
        /// per pixel along u and resolution.Y along v: pixel (i, j) takes the voxel under the centre of its area
        /// (nearest neighbour); pixels outside the volume are 0.
        /// </summary>
        public unsafe Image2DUShortCli ComputeSlice(Point3D p, Vector3D u, Vector3D v, Vector resolution)
        {
            var width = Math.Max(1, (int)Math.Round(u.Length / resolution.X));
            var height = Math.Max(1, (int)Math.Round(v.Length / resolution.Y));
            var image = new Image2DUShortCli(width, height);
            var pixels = (ushort*)image.ImageDataPtr.ToPointer();
            var voxelSize = m_Volume.VoxelSize;

            for (var j = 0; j < height; j++)
            {
                for (var i = 0; i < width; i++)
                {
                    var model = p + (i + 0.5) / width * u + (j + 0.5) / height * v;
                    var x = (int)Math.Floor(model.X / voxelSize.X + m_Volume.Width / 2.0);
                    var y = (int)Math.Floor(model.Y / voxelSize.Y + m_Volume.Height / 2.0);
                    var z = (int)Math.Floor(model.Z / voxelSize.Z + m_Volume.Size.Z / 2.0);
                    if (x < 0 || y < 0 || z < 0 || x >= m_Volume.Width || y >= m_Volume.Height || z >= m_Volume.Size.Z)
                    {
                        continue;
                    }

                    pixels[j * width + i] = ((ushort*)m_Volume.GetSlicePointer(z).ToPointer())[y * m_Volume.Width + x];
                }
            }

            return image;
        }
    }
}
