using System;
using System.ComponentModel;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Scenes3D.Contracts;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Exceptions;
using Evvovik.Quatato.Domain;
using Size3D = System.Windows.Media.Media3D.Size3D;

namespace VelnoLin.Presentation.Scenes3D
{
    /// <summary>
    /// Wrapper for FENTERIX specific data format. The format is: Volumes are managed in an array of image slice chunks.
    /// A slice chunk is a group of one or more neighboring slices. Chunks are aligned with the array. All Chunks
    /// are in the lock state during this object's life time.
    /// </summary>
    public class VolumeSupplierFENTERIX : IVolumeSupplier, IExternalDataSupplier, IVolumeSupplierFenterix
    {
        private readonly ILogger _logger;
        private readonly object _shutdownLock;
        private bool _shutdown;
        private SliceImage3DUShortCli? _volData;
        private bool _volumeModelPinned;

        /// <inheritdoc/>
        public event ProgressChangedEventHandler? LoadProgressChanged; // no fenterix in and out events thus far

        /// <inheritdoc/>
        public IVolumeModel VolumeModel { get; private set; }

        /// <summary>
        /// Constructs new wrapper.
        /// </summary>
        /// <param name="loggerService">Logger service.</param>
        /// <param name="fenterixVolume">The fenterix volume the data holder is build on top of.</param>
        public VolumeSupplierFENTERIX(ILoggerService loggerService, IVolumeModel fenterixVolume)
        {
            _logger = loggerService.GetLogger(GetType());
            _shutdownLock = new();
            
            if (fenterixVolume == null)
            {
                throw new FenterixMissingArgumentException("FENTERIX Volume Model is needed.");
            }
            VolumeModel = fenterixVolume;
            // The empty handler means the event is never null, so raising it here cannot throw.
            LoadProgressChanged += (sender, args) => { }; // no fenterix in and out events thus far
            LoadProgressChanged(null, null);
        }

        /// <inheritdoc/>
        public SliceImage3DUShortCli GetVolume() => _volData!;

        /// <inheritdoc/>
        public Task<SliceImage3DUShortCli> LoadVolume() // we don't use progress in background so we don't return a real task thus far
        {
            var volLoadTask = new TaskCompletionSource<SliceImage3DUShortCli>();
            // A volume that is already built is handed back as it is. This check is made outside
            // the lock.
            if (_volData == null)
            {
                // The lock keeps a load and a release from overlapping, so pinning and unpinning
                // cannot interleave.
                lock (_shutdownLock)
                {
                    // Once ReleaseData has run, a load completes nothing. The returned task then
                    // stays pending and never finishes.
                    if (!_shutdown)
                    {
                        if (_volData != null)
                        {
                            volLoadTask.TrySetResult(_volData);
                            return volLoadTask.Task;
                        }
                        try
                        {
                            VolumeModel.Pin(); // we pin the volume to avoid garbage collection
                            // The flag records that the pin succeeded, so ReleaseData unpins only
                            // what was pinned, even if a later step throws.
                            _volumeModelPinned = true;

                            int noOfSlices = VolumeModel.VoxelCountZ;

                            // This check comes before the division so that a partial slice in a
                            // chunk is reported here. A ChunkCount of zero would throw in the
                            // modulo, and that exception goes to the returned task.
                            Assertion.IsTrue(noOfSlices % VolumeModel.ChunkCount == 0, "a chunk must always group one or more complete volume slices");
                            int noOfSlicesPerChunk = noOfSlices / VolumeModel.ChunkCount;
                            // This catches a VoxelCountZ of zero, which passes the modulo check
                            // but would leave chunks with no slices.
                            Assertion.IsTrue(noOfSlicesPerChunk > 0, "a chunk must always group one or more complete volume slices");

                            // all chunks have equal sizes
                            int chunkSize = VolumeModel.GetChunkBuffer(0).Length;
                            // Only chunk 0's length is used to size slices, so every other chunk
                            // must match it or the slice pointers would be placed wrongly.
                            for (int i = 1; i < VolumeModel.ChunkCount; ++i)
                            {
                                Assertion.IsTrue(VolumeModel.GetChunkBuffer(i).Length == chunkSize, "all chunks of a volume model have equal sizes");
                            }

                            // there is no padding between slices
                            Assertion.IsTrue(chunkSize % noOfSlicesPerChunk == 0, "there is no padding between slices");
                            // The division is exact because of the assertion above. For example, a
                            // 4 MiB chunk holding 8 slices gives 512 KiB per slice.
                            int sliceSize = chunkSize / noOfSlicesPerChunk;

                            // A slice is stored without padding. 
                            // The compute shader SingleSliceEncoder.hlsl cdepends on this requirement and cannt handle a slice rowPitch != 0
                            Assertion.IsTrue((sliceSize * 8) == VolumeModel.VoxelCountX * VolumeModel.VoxelCountY * VolumeModel.BitsPerVoxel, "a slice is stored without padding");

                            // create the list of slice direct accesses 
                            var allSlicesData = new nint[noOfSlices];

                            for (int i = 0; i < VolumeModel.ChunkCount; ++i)
                            {
                                nint chunkStart = VolumeModel.GetChunkPointer(i);
                                for (int s = 0; s < noOfSlicesPerChunk; ++s)
                                {
                                    // Slice k is chunk i's slice s with k = i * noOfSlicesPerChunk
                                    // + s, at byte offset s * sliceSize. With 2 chunks of 4
                                    // slices, slice 5 is chunk 1 at offset 1 * sliceSize.
                                    allSlicesData[i * noOfSlicesPerChunk + s] = IntPtr.Add(chunkStart, s * sliceSize);
                                }
                            }

                            var volDims = new Dimension3D(VolumeModel.VoxelCountX, VolumeModel.VoxelCountY, VolumeModel.VoxelCountZ);
                            var voxDims = new Size3D(VolumeModel.VoxelSizeX, VolumeModel.VoxelSizeY, VolumeModel.VoxelSizeZ);
                            _volData = new SliceImage3DUShortCli(allSlicesData, volDims, voxDims);
                            
                            volLoadTask.TrySetResult(_volData);
                        }
                        catch (Exception e)
                        {
                            // A failure is reported through the task and not thrown to the caller.
                            // The pin taken before the failure stays in place until ReleaseData is
                            // called.
                            volLoadTask.TrySetException(e);
                        }
                    }
                }
            }
            else
            {
                // Every call returns a task that has already finished, because the loading work is
                // done synchronously.
                volLoadTask.TrySetResult(_volData);
            }
            return volLoadTask.Task;
        }

        /// <inheritdoc/>
        public void ReleaseData()
        {
            _logger.Debug("ReleaseData() called");
            // The volume data is disposed before the model is unpinned, because the slice pointers
            // refer to the pinned chunk memory.
            lock (_shutdownLock)
            {
                _shutdown = true;
                if (_volData != null)
                {
                    _volData.Dispose();
                    _volData = null;
                }
                if (_volumeModelPinned)
                {
                    VolumeModel.Unpin();
                    _volumeModelPinned = false;
                }
            }
        }

        /// <inheritdoc/>
        public string GetRelativePathToExternalData() => throw new FenterixNotSupportedException();

        /// <inheritdoc/>
        public string GetVolumeFileExtension() => throw new FenterixNotSupportedException();

        /// <inheritdoc/>
        public void SaveVolume(string target) => throw new FenterixNotSupportedException();

        /// <inheritdoc/>
        public void SetRelativePathToExternalData(string path) => throw new FenterixNotSupportedException();

        /// <inheritdoc/>
        public void TakeOverData(IVolumeSupplier supplierToTakeDataFrom) => throw new FenterixNotSupportedException();
    }
}
