/*
 * Supplies pixel values of a volume for points on a projection by mapping each point into volume
 * coordinates through a caller-supplied delegate and reading the voxel there as a Gray8 or Gray16
 * pixel. The constructor starts a background task that polls every 500 ms, for about a minute at
 * most, until the volume is loaded. It then scans every voxel for the lowest and highest
 * luminosity and reports both through MarkComputationFinished. If loading does not finish in time,
 * nothing is reported.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Processing;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Business.Model;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Presentation.Scenes3D.Volume.Rendering
{
   /// <summary>
   /// Provider to map from projection position to pixel values of a volume.
   /// </summary>
   internal class VolumeDensityProvider : DensityProviderBase
   {
      private readonly IVolumeModel _volumeModel;
      private readonly Func<Point, Point3D> _projectionToVolume;

      /// <summary>
      /// One byte per voxel maps to Gray8, and any other voxel size is read as Gray16.
      /// </summary>
      private PixelFormat ColorFormat => _volumeModel.BytesPerVoxel == 1 ? PixelFormats.Gray8 : PixelFormats.Gray16;

      public VolumeDensityProvider(IVolumeModel volumeModel, Func<Point, Point3D> projectionToVolume)
      {
         _volumeModel = volumeModel;
         _projectionToVolume = projectionToVolume;

         var startTime = DateTime.Now;
         Task.Factory.StartNew(() =>
         {
            while (!_volumeModel.IsLoaded)
            {
               if ((DateTime.Now - startTime).TotalMinutes > 1)
               {
                  return;
               }

               Thread.Sleep(TimeSpan.FromMilliseconds(500));
            }

            // The first search replaces the kept value whenever the current one is greater, so it
            // finds the minimum; the second search finds the maximum.
            MarkComputationFinished(GetSearchLuminosity((currentValue, value) => currentValue > value),
               GetSearchLuminosity((currentValue, value) => currentValue < value));
         });
      }

      #region Overrides of DensityProviderBase

      /// <inheritdoc />
      public override bool IsValidPosition(Point projectionPosition)
      {
         var extent = _volumeModel.Extent;
         // A position is valid only when its mapped volume point lies inside the volume extent.
         return extent.Contains(_projectionToVolume.Invoke(projectionPosition));
      }

      /// <inheritdoc />
      public override Pixel GetPixelValue(Point projectionPosition)
      {
         var point = _projectionToVolume.Invoke(projectionPosition);
         return GetPixelValue(point.X, point.Y, point.Z);
      }

      #endregion

      private Pixel GetPixelValue(double x, double y, double z)
      {
         var index = _volumeModel.GetVoxelIndex(x, y, z);
         var pixel = _volumeModel.GetVoxel(index);
         return new Pixel(ColorFormat, pixel);
      }

      private double GetSearchLuminosity(Func<double, double, bool> searchCondition)
      {
         var getLuminosity = ColorFormat.GetLuminosityComputation();
         var bytesPerVoxel = _volumeModel.BytesPerVoxel;
         // NaN marks that no voxel has been seen yet, so the first value always seeds the result;
         // with no chunks or only empty buffers, NaN is returned.
         var currentValue = double.NaN;
         for (int i = 0; i < _volumeModel.ChunkCount; i++)
         {
            var voxelBuffer = _volumeModel.GetChunkBuffer(i);
            // j steps by the voxel size so that each read starts at a voxel's first byte; for
            // example, keep-if-smaller over the values 7, 3 and 9 ends at 3.
            for (int j = 0; j < voxelBuffer.Length; j += bytesPerVoxel)
            {
               var value = getLuminosity.Invoke(voxelBuffer, j);
               if (double.IsNaN(currentValue) || searchCondition.Invoke(currentValue, value))
               {
                  currentValue = value;
               }
            }
         }

         return currentValue;
      }
   }
}
