/*
 * Searches a volume plane by plane along Y for the first XZ plane in which enough voxels fall
 * inside a fixed intensity band. It then searches a window past that plane for the last plane that
 * still passes a lower count threshold. The midpoint and spacing of those two planes, scaled by
 * VoxelSizeY, become the returned offset and thickness. CalculateFrontTeethOffset sets the margin,
 * slice-size and chunk fields that HitTest reads, so HitTest depends on being called from it.
 * HitTest averages three Z slices of GetVal, which averages a 2x2 block of two-byte voxels read by
 * GetVoxel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Processing;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace VelnoLin.Business.MediaManagement.Processing
{
	/// <summary>
	/// Provides tools to analyse a volume imported from DICOM
	/// </summary>
	public class VolumeAlgorithms : IVolumeAlgorithms
	{
		#region Private Fields

		private readonly Func<IProgressSequence> _progressSequenceFactory;
		private readonly ILogger _logger;

		/// <summary>
		/// Voxel counts cut from each edge of the searched XZ area; reset on every call and
		/// narrowed in X after the first hit.
		/// </summary>
		private int _bottomMargin;
		private int _leftMargin;
		private int _rightMargin;
		private int _topMargin;

		/// <summary>
		/// Voxels per Z slice (X*Y), used as the stride of a slice inside a chunk buffer.
		/// </summary>
		private int _volumeSize;
		private byte[][] _chunks;

		#endregion

		#region Constructor

		public VolumeAlgorithms(Func<IProgressSequence> progressSequenceFactory, ILoggerService loggerService)
		{
			Assertion.NotNull(progressSequenceFactory, () => progressSequenceFactory);
			Assertion.NotNull(loggerService, () => loggerService);

			_progressSequenceFactory = progressSequenceFactory;
			_logger ??= loggerService.GetLogger(GetType());
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Determines the positions of the front teeth (the front part of the mandible and maxilla) of a CBCT scan
		/// </summary>
		/// <returns>
		/// The x-position of the image in mm where the front teeth are detected.
		/// </returns>
		public Point CalculateFrontTeethOffset(IVolumeModel volumeModel, out double teethThickness)
		{
			int start = Environment.TickCount;

			int top = 0;
			int bottom = 0;
			teethThickness = 0;

			using (IProgressSequence progressSequence = _progressSequenceFactory())
			{
				progressSequence.PublishStart(BasicResources.CalculatingCurveOffset, 0, 0, volumeModel.VoxelCountY - 1);
				_logger.Info("Auto adjust curve offset");
				// With VoxelCountX = 400, 120 columns are skipped on each side; with VoxelCountZ =
				// 400, z runs from 100 to 199.
				_leftMargin = (int) (volumeModel.VoxelCountX/100f*30d);
				_rightMargin = (int) (volumeModel.VoxelCountX/100f*30d);
				_topMargin = (int) (volumeModel.VoxelCountZ/100d*50d);
				_bottomMargin = (int) (volumeModel.VoxelCountZ/100d*25d);

				_volumeSize = volumeModel.VoxelCountX*volumeModel.VoxelCountY;

				// Set the chunks for a volume so it is easier to process.
				_chunks = volumeModel.GetChunkBuffers();

				// Plane VoxelCountY - 2 is never a hit, because HitTest rejects it to keep the y +
				// 1 reads in range.
				for (var stage = 1; stage < volumeModel.VoxelCountY - 1; stage++)
				{
					if (!HitTest(stage, volumeModel, 100, out var bounds))
					{
						progressSequence.PublishProgress(stage + 1);
						continue;
					}

					top = stage;

					// With VoxelSizeY = 0.2 and top = 50, the window is planes 100 to 199, clamped
					// to the last plane.
					var searchStart = Math.Min((int) (10d/volumeModel.VoxelSizeY) + top, volumeModel.VoxelCountY - 1);
					var searchEnd = Math.Min((int) (30d/volumeModel.VoxelSizeY) + top, volumeModel.VoxelCountY - 1);
					// If no plane in the window passes, bottom stays at searchStart; it also stays
					// there when clamping makes the window empty.
					bottom = searchStart;

					var center = (int) ((bounds.Left + bounds.Right)/2d);
					// Recentres X to the 40 columns from center - 20 up to center + 19, because
					// VoxelCountX - _rightMargin equals center + 20.
					_leftMargin = center - 20;
					_rightMargin = volumeModel.VoxelCountX - center - 20;

					for (var y = searchStart; y < searchEnd; y++)
					{
						if (HitTest(y, volumeModel, 40, out bounds))
						{
							bottom = y;
						}
						progressSequence.PublishProgress(stage + 1);
					}
					break;
				}
			}

			_logger.Info("Front teeth detection takes " + (Environment.TickCount - start) + "ms.");

		    Point curveOffset;

		    // top is still 0 only when no plane passed the first test, so the caller gets (0, 0)
		    // and a thickness of 0.
		    if (top == 0)
		    {
		        _logger.Info("Auto adjust curveOffset failed - could not detect front teeth");
		        return new Point();
		    }

		    // With top = 50, bottom = 80 and VoxelSizeY = 0.2, offset is 65, X is 13.0 and
		    // teethThickness is 6.0.
		    var offset = (top + bottom) / 2;
			curveOffset = new Point(offset * volumeModel.VoxelSizeY, 0);

			teethThickness = (bottom - top) * volumeModel.VoxelSizeY;

			_logger.Info("Detected front teeth at " + curveOffset + "mm");

			if (curveOffset.X < 0)
			{
				_logger.Info("Auto adjust curveOffset failed - offset of " + curveOffset +
																 "mm is larger than " + 40.0 + "mm.");
				return curveOffset;
			}
			if (curveOffset.X > 40) // not too far from wanted area
			{
				_logger.Info("Auto adjust curveOffset failed - offset of " + curveOffset +
																 "mm is larger than " + 40.0 + "mm.");
				return curveOffset;
			}

			return curveOffset;
		}

		/// <summary>
		/// Determines whether a curve hits the volumes, and returns the bounding rectangle.
		/// </summary>
		private bool HitTest(int yPosition, IVolumeModel volumeModel, int voxelCountHitThreshold, out Rect hitBounds)
		{
			hitBounds = new Rect();

			// GetVal reads rows y and y + 1, and the main loop treats plane 0 as no detection, so
			// both ends are rejected.
			if ((yPosition <= 0) || (yPosition >= volumeModel.VoxelCountY - 2))
			{
				return false;
			}

			var zValues = new List<int>();
			var xValues = new List<int>();

			var counter = 0;

			var voxelCountZ = volumeModel.VoxelCountZ;
			Assertion.IsTrue(voxelCountZ % volumeModel.ChunkCount == 0, "a chunk must always group one or more complete volume slices");
			var chunkSizeInSlices = voxelCountZ / volumeModel.ChunkCount;
			Assertion.IsTrue(chunkSizeInSlices > 0, "a chunk must always group one or more complete volume slices");
			// When each chunk holds a single slice, every slice starts at offset 0 of its own
			// buffer. This value stays set for later calls.
			if (chunkSizeInSlices == 1)
				_volumeSize = 0;

			var voxelCountX = volumeModel.VoxelCountX;

			for (var z = _bottomMargin; z < (volumeModel.VoxelCountZ - _topMargin); z++)
			{
				// Slice offset inside its chunk: with 4 slices per chunk, z = 5 lies in chunk 1 at
				// offset _volumeSize*1.
				var previousSliceIndex = _volumeSize * ((z - 1) % chunkSizeInSlices);
				var currentSliceIndex = _volumeSize * (z % chunkSizeInSlices);
				var nextSliceIndex = _volumeSize * ((z + 1) % chunkSizeInSlices);

				for (var x = _leftMargin; x < volumeModel.VoxelCountX - _rightMargin; x++)
				{
					var value = 0;

					var chunkPreviousIndex = (z - 1) / chunkSizeInSlices;
					var chunkCurrentIndex = (z) / chunkSizeInSlices;
					var chunkNextIndex = (z + 1) / chunkSizeInSlices;

					value += GetVal(x, yPosition, _chunks[chunkPreviousIndex], previousSliceIndex, voxelCountX);
					value += GetVal(x, yPosition, _chunks[chunkCurrentIndex], currentSliceIndex, voxelCountX);
					value += GetVal(x, yPosition, _chunks[chunkNextIndex], nextSliceIndex, voxelCountX);
					value /= 3;

					// 12-bit averages are multiplied by 16 before the band test.
					if (volumeModel.BitsPerVoxel == 12)
						value <<= 4;

					// A voxel counts only when value/4096 lies strictly between 0.4336 and 0.6136,
					// that is, when value is 1777 to 2513.
					if (!(value / 4096d > 0.4336))
						continue;

					if (!(value / 4096d < 0.6135999999999999))
						continue;

					counter++;
					zValues.Add(z);
					xValues.Add(x);
				}

				// The count is checked only after a full row of x, so it can overshoot the
				// threshold, and the bounds cover only the rows scanned so far.
				if (counter > voxelCountHitThreshold)
					break;
			}

			if (xValues.Count > 0 && zValues.Count > 0)
			{
				hitBounds = new Rect(new Point(xValues.Min(), zValues.Min()),
										 new Point(xValues.Max(), zValues.Max()));
			}

			return counter > voxelCountHitThreshold;
		}

		/// <summary>
		/// Averages a 2x2 block at (x, y) and its +1 neighbours in X and Y; integer division
		/// truncates.
		/// </summary>
		private int GetVal(int x, int y, byte[] buffer, int sliceIndex, int voxelCountX)
		{
			int val = 0;
			int index = sliceIndex + x + y * voxelCountX;
			val += GetVoxel(index, buffer);
			index = sliceIndex + x + 1 + y * voxelCountX;
			val += GetVoxel(index, buffer);
			index = sliceIndex + x + (y + 1) * voxelCountX;
			val += GetVoxel(index, buffer);
			index = sliceIndex + x + 1 + (y + 1) * voxelCountX;
			val += GetVoxel(index, buffer);
			return val / 4;
		}

		private short GetVoxel(int offset, byte[] slice)
		{
			// Converts a voxel index to a byte offset. Voxels are two bytes with the low byte
			// first, and the cast to short makes values of 0x8000 or more negative.
			offset *= sizeof(short);

			return (short)((slice[(offset + 1)] << 8) | slice[offset]);
		}
		#endregion
	}
}
