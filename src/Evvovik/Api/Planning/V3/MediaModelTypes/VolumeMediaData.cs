using System;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Processing;
using VelnoLin.Tools.Types;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    /// <summary>
    /// Exposes volume (i.e. CT) media data. Instances of this type are accessed via instances of <see cref="VolumeMediaInfo"/>.
    /// </summary>
    public sealed class VolumeMediaData : UnlockableMedia
    {
        /// <summary>
        /// Pinned in the constructor and unpinned at most once, either by ReleaseLock or by the
        /// finalizer, whichever comes first.
        /// </summary>
        private readonly IVolumeModel _volumeModel;
        /// <summary>
        /// Set at most once through EnableUnlockMedia; cleared after it runs so the owner lock is
        /// released only once.
        /// </summary>
        private Action _unlock;
        /// <summary>
        /// Counts unpin attempts; only the first increment (result 1) unpins the model, so a second
        /// ReleaseLock or the later finalizer does nothing.
        /// </summary>
        private int _unpinFlag;

        internal VolumeMediaData(IVolumeModel volumeModel, VolumeMediaInfo info, VolumeHeaderInfo volumeHeader)
        {
            Info = info;
            VolumeHeader = volumeHeader;
            _volumeModel = volumeModel;
            _volumeModel.Pin();
        }

        /// <summary>
        /// Finalizer of <see cref="VolumeMediaData"/>.
        /// </summary>
        ~VolumeMediaData()
        {
            // Covers callers that never call ReleaseLock, so the pin taken in the constructor is
            // still dropped.
            Unpin();
        }

        internal IVolumeModel FenterixVolumeModel => _volumeModel;

        /// <summary>
        /// Gets the immutable information object describing this instance <see cref="VolumeMediaData"/>.
        /// </summary>
        public VolumeMediaInfo Info { get; private set; }

        /// <summary>
        /// Gets the <see cref="VolumeAcquisitionInfo"/> calibration data associated with this volume.
        /// </summary>
        public VolumeAcquisitionInfo GetAcquisitionInfo()
        {
            // Missing acquisition data yields an empty info object rather than null, so callers
            // need no null check.
            if (_volumeModel.AcquisitionInfo == null)
            {
                return new VolumeAcquisitionInfo();
            }

            if (_volumeModel.AcquisitionInfo.General == null)
            {
                return new VolumeAcquisitionInfo();
            }

            return new VolumeAcquisitionInfo(
                _volumeModel.AcquisitionInfo.General.Hardware,
                _volumeModel.AcquisitionInfo.General.ImageProcessingSoftwareVersion,
                _volumeModel.AcquisitionInfo.General.AcquisitionDateTime);
        }

        /// <summary>
        /// Gets the header information the volume data, i.e. representational attributes of the volume such as
        /// <see cref="VolumeHeaderInfo.GrayScaleDepth"/>, <see cref="VolumeHeaderInfo.NumberOfRows"/>,
        /// <see cref="VolumeHeaderInfo.NumberOfColumns"/>, <see cref="VolumeHeaderInfo.NumberOfSlices"/>.
        /// </summary>
        public VolumeHeaderInfo VolumeHeader { get; private set; }

        /// <summary>
        /// Gets the grayscale value which serves as the reference point for bone density determination.
        /// </summary>
        public int BoneReferenceValue
        {
            get
            {
                // The adjustment value is cast to int, dropping any fractional part.
                return (int)_volumeModel.EffectiveGrayscaleAdjustment.BoneReferenceValue;
            }
        }

        /// <summary>
        /// Releases the owner lock of the underlying volume media object.
        /// </summary>
        public void ReleaseLock()
        {
            // Locking makes reading and clearing _unlock atomic, so two concurrent callers cannot
            // both run the unlock action.
            lock (this)
            {
                if (_unlock == null)
                {
                    return;
                }

                _unlock();
                _unlock = null;
            }

            // Runs outside the lock and also after an early return is skipped; when no unlock was
            // assigned, the return above means the pin stays until the finalizer runs.
            Unpin();
        }

        /// <summary>
        /// Returns the volume slices.
        /// </summary>
        /// <returns>The effective slice pointers or empty array if the slices are not available.</returns>
        /// <remarks>
        /// This method does not guarantee lifetime of the pointers. In order to avoid access violations,
        /// the lifetime of the pointers must not be greater than the time the caller has lock on the media model.
        /// </remarks>
        public IntPtr[] GetVolumeSlices()
        {
            return _volumeModel.GetVolumeSlices();
        }

        /// <summary>
        /// Gets the voxel from a specified voxel index.
        /// </summary>
        /// <param name="voxelIndex">The voxel index.</param>
        public byte[] GetVoxel(Point3D voxelIndex)
        {
            // The public Point3D index is converted to the model's own index type before the
            // lookup.
            var index = new Triangle(voxelIndex.X, voxelIndex.Y, voxelIndex.Z);

            return _volumeModel.GetVoxel(index);
        }

        /// <summary>
        /// Gets the voxel index from a specified position.
        /// </summary>
        /// <param name="x">The x coordinate</param>
        /// <param name="y">The y coordinate</param>
        /// <param name="z">The z coordinate</param>
        public Point3D GetVoxelIndex(double x, double y, double z)
        {
            var index = _volumeModel.GetVoxelIndex(x, y, z);

            return new Point3D(index.X, index.Y, index.Z);
        }

        internal override void EnableUnlockMedia(Action unlock)
        {
            // A second assignment would silently replace an unlock action that has not yet run, so
            // it is rejected.
            if (_unlock != null)
            {
                throw new Exception("The volume data instance has already an unlock method assigned.");
            }

            _unlock = unlock;
        }

        private void Unpin()
        {
            if (Interlocked.Increment(ref _unpinFlag) == 1)
            {
                _volumeModel.Unpin();
            }
        }
    }
}
