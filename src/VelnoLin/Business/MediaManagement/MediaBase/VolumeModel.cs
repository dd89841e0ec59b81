/*
 * Keeps one 3D grayscale volume in memory as an array of byte chunks, with derived metadata
 * alongside: header, extent, panorama curve, poses and grayscale adjustment. Import, Migrate and
 * Load fill the chunks and metadata under one shared lock. Import derives metadata from the header
 * and acquisition info, Load reads stored metadata back, and Migrate reads it back if present or
 * else derives and stores it. Callers must Pin before asking for raw pointers and Unpin
 * afterwards; a pin count makes only the first Pin and the last Unpin touch the chunks. Most voxel
 * properties read the nullable header directly, so one of the fill methods has to run first.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Processing;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using Assertion = VelnoLin.Infrastructure.Core.Assertions.Assertion;
using VelnoLin.Resources;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;
using Evvovik.Quatato.Utilities;

#endregion

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// Extends MediaBaseModel with slice storage and volume-specific metadata, and overrides the
    /// metadata refresh and store hooks that the base type calls.
    /// </summary>
    public class VolumeModel : MediaBaseModel, IVolumeModel
    {
        #region Private Fields

        private readonly object _lock; // lock that protected _pinCount, _chunks, _volumeHeader; and _extent against concurrent access!

        /// <summary>
        /// Invoked on each call of AutoadjustPanoramacurve rather than kept as a single instance.
        /// </summary>
        private readonly Func<IVolumeAlgorithms> _createVolumeAlgorithms;
        private readonly ILogger _logger;
        /// <summary>
        /// Obtained for a fixed key; StoreDerivedMetadata and LoadDerivedMetadata use it to persist
        /// ExtendedVolumeMetadata, which holds the grayscale adjustment, per model.
        /// </summary>
        private readonly INamespace _namespace;
        /// <summary>
        /// Loads and stores the VolumeMetadataContainer (header, panorama curve, patient pose)
        /// keyed by the model's Guid.
        /// </summary>
        private readonly VolumeMetadataGateway _volumeMetadataGateway;

        /// <summary>
        /// Only the transitions from 0 to 1 and from 1 to 0 pin or unpin the chunks; other changes
        /// just move the counter.
        /// </summary>
        private int _pinCount; // Pin count prevents chunk unloading --> if 0 the volume can be unloaded!
        /// <summary>
        /// Null until Import, Migrate or Load runs. It holds one chunk per slice when read from a
        /// stream, or a single chunk with the whole buffer after Import.
        /// </summary>
        private PinableChunk[] _chunks;
        /// <summary>
        /// Null until metadata is created or loaded; every voxel property reads .Value, which
        /// throws InvalidOperationException while this has no value.
        /// </summary>
        private VolumeHeader? _volumeHeader;
        /// <summary>
        /// Rect3D.Empty serves as the not-yet-computed marker that the Extent getter checks.
        /// </summary>
        private Rect3D _extent;
        private PanoramaRegion _panoramaCurve;
        /// <summary>
        /// The fallback flag tells whether the pose came from the acquisition origin or is the
        /// neutral default.
        /// </summary>
        private ValueWithFallback<Pose3D> _volumePoseRelativeToDevice;
        private Pose3D _patientPoseRelativeToDevice;
        private GrayscaleAdjustment _effectiveGrayscaleAdjustment;

        #endregion

        #region Constructor

        public VolumeModel(
            IFenterixContainer container,
            ILocker locker,
            Func<IVolumeAlgorithms> createVolumeAlgorithms,
            IOrderManager orderManagementFacade,
            IFindingDataService findingDataService,
            ILoaderSaverLocator loaderSaverLocator,
            ILoggerService loggerService,
            IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
            INamespaceRepository namespaceRepository,
            IRenderService renderService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
            _lock = new object();
            _createVolumeAlgorithms = createVolumeAlgorithms;
            // Built here from the same repository that the base class receives, rather than
            // injected.
            _volumeMetadataGateway = new VolumeMetadataGateway(namespaceRepository);

            _logger = loggerService.GetLogger(typeof(VolumeModel));
            // Matches DefaultFileType, which names DICOM multi-frame files.
            DataFileExtension = ".dcm";
            // Starting at the marker value makes the first Extent read compute the real box.
            _extent = Rect3D.Empty;
            _namespace = namespaceRepository.GetNamespaceFor("FENTERIX.Internal.MediaBaseModel");
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Nullable VolumeHeader for the volume.
        /// </summary>
        public VolumeHeader? Header
        {
            get { return _volumeHeader; }
        }

        public int ChunkCount
        {
            get
            {
                lock (_lock)
                {
                    // Before any fill method runs, 0 is reported instead of throwing.
                    return _chunks is null ? 0 : _chunks.Length;
                }
            }
        }

        public int VoxelCountX
        {
            get { return _volumeHeader.Value.VoxelCountX; }
        }

        public int VoxelCountY
        {
            get { return _volumeHeader.Value.VoxelCountY; }
        }

        public int VoxelCountZ
        {
            get { return _volumeHeader.Value.VoxelCountZ; }
        }

        public double VoxelSizeX
        {
            get { return _volumeHeader.Value.VoxelSizeX; }
        }

        public double VoxelSizeY
        {
            get { return _volumeHeader.Value.VoxelSizeY; }
        }

        public double VoxelSizeZ
        {
            get { return _volumeHeader.Value.VoxelSizeZ; }
        }

        /// <summary>
        /// Extent of the volume in mm.
        /// </summary>
        public Rect3D Extent
        {
            get
            {
                lock (_lock)
                {
                    // Computed once under the lock and cached afterwards; ComputeExtent asserts
                    // the model first, so an invalid header throws on the first read.
                    if (_extent == Rect3D.Empty)
                    {
                        _extent = ComputeExtent();
                    }
                    return _extent;
                }
            }
        }

        /// <summary>
        /// True if this volume was imported from Evvovik Axeos.
        /// </summary>
        public bool IsAxeosVolume { get; private set; }

        /// <summary>
        /// List of <see cref="IMaterialInformation"/> of this volume.
        /// This information is available only for Axeos volumes.
        /// Returns null if not otherwise specified.
        /// </summary>
        public IList<IMaterialInformation> MaterialInformation { get; private set; }

        /// <summary>
        /// Bits per voxel (source of MostSignificantBits)
        /// </summary>
        public int BitsPerVoxel
        {
            get
            {
                return _volumeHeader.Value.BitsPerVoxel;
            }
        }

        /// <summary>
        /// Gets the number of bits required for the volume data.
        /// </summary>
        public int DataBitsPerVoxel
        {
            get
            {
                return _volumeHeader.Value.DataBitsPerVoxel;
            }
        }

        /// <summary>
        /// Gets or sets the panorama curve.
        /// </summary>
        /// <value>
        /// The panorama curve of the volume.
        /// </value>
        public PanoramaRegion PanoramaCurve
        {
            get { return _panoramaCurve; }
            set
            {
                Assertion.NotNull(value, () => value);
                // Stores a clone rather than the caller's object, then raises the change
                // notification.
                _panoramaCurve = value.Clone();
                RaisePropertyChanged(nameof(PanoramaCurve));
            }
        }

        /// <summary>
        /// Gets the volume pose relative to the device's seating position.
        /// </summary>
        /// <value>
        /// The volume pose relative to the device's seating position.
        /// </value>
        public ValueWithFallback<Pose3D> VolumePoseRelativeToDevice
        {
            get { return _volumePoseRelativeToDevice; }
        }

        /// <summary>
        /// Gets or sets the patient pose relative to the device.
        /// </summary>
        /// <value>
        /// The patient pose relative to the device.
        /// </value>
        public Pose3D PatientPoseRelativeToDevice
        {
            get { return _patientPoseRelativeToDevice; }
            set { CompareSetRaiseProperty(ref _patientPoseRelativeToDevice, value, () => PatientPoseRelativeToDevice); }
        }

        /// <summary>
        /// Returns the number rounded up of bytes required to represent one voxel. For example if BitsPerVoxel == 17, BytesPerVoxel == 3 will be returned.
        /// </summary>
        public int BytesPerVoxel
        {
            // Worked example: 12 bits gives (12 + 7) / 8 = 2 bytes, and 8 bits gives exactly 1.
            get { return (BitsPerVoxel + 7) / 8; }
        }

        /// <summary>
        /// Gets or sets the effective grayscale adjustment.
        /// </summary>
        /// <value>
        /// The effective grayscale adjustment.
        /// </value>
        public GrayscaleAdjustment EffectiveGrayscaleAdjustment
        {
            get { return _effectiveGrayscaleAdjustment; }
            set
            {
                CompareSetRaiseProperty(ref _effectiveGrayscaleAdjustment, value, () => EffectiveGrayscaleAdjustment);
            }
        }

        public override string DefaultFileType
        {
            get { return "DICOM.MultiFrame"; }
        }

        #endregion

        #region Methods

        /// <see cref="IVolumeModel.Import"/>
        public void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool? isImport, string precomputedhash = null)
        {
            lock (_lock)
            {
                // Null leaves WasCreatedOnSite unchanged; true means imported, so the flag becomes
                // false.
                if (isImport != null)
                {
                    WasCreatedOnSite = !isImport;
                }

                AcquisitionInfoSource = acquisitionInfoSource;
                // The whole array becomes a single chunk, so ChunkCount is 1 after Import, and
                // GetVolumeSlices later splits it into VoxelCountZ slice pointers.
                _chunks = new[] { new PinableChunk(data) };
                // A supplied hash skips hashing the whole volume.
                ImportHash = precomputedhash ?? MediaHashCalculator.ComputeVolumeHash(volumeHeader, data);

                // Must run before AssertModelIsValid, because the assertion reads the header that
                // this call stores.
                CreateDerivedMetadataInternal((ulong)data.Length, volumeHeader);
                AssertModelIsValid();
            }
        }

        /// <see cref="IVolumeModel.Migrate"/>
        public void Migrate(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, Stream volumeStream)
        {
            lock (_lock)
            {
                AcquisitionInfoSource = acquisitionInfoSource;
                // Yields one chunk per complete slice; ReadVolumeData also closes the stream.
                PinableChunk[] data = ReadVolumeData(volumeStream, volumeHeader);
                _chunks = data;
                // For example, a header claiming 200 slices with only 198 complete slices in the
                // stream becomes 198, so VoxelCountZ matches the chunk count.
                if (_chunks.Length != volumeHeader.VoxelCountZ)
                {
                    _logger.Warn($"Not all slices of volume with GUID {Guid} could be read");
                    volumeHeader.AdjustNumberOfSlices(_chunks.Length);
                }
                // Returns null when nothing was stored for this Guid, which selects the
                // derive-and-store branch below.
                var volumeContainer = _volumeMetadataGateway.TryLoadVolumeMetadataContainer(Guid);
                if (volumeContainer != null)
                {
                    // The caller's (possibly adjusted) header overrides the header saved in the
                    // container.
                    LoadDerivedMetadata(volumeContainer, volumeHeader);
                    AssertModelIsValid();
                }
                else
                {
                    // Derives metadata from the chunks, then persists it so a later Load or
                    // Migrate finds a stored container.
                    CreateDerivedMetadataFromPinableChunks(volumeHeader, data);
                    StoreDerivedMetadata();
                    AssertModelIsValid();
                }
            }
        }

        /// <see cref="IVolumeModel.Load"/>
        public void Load(IAcquisitionInfoSource acquisitionInfoSource, Stream volumeStream)
        {
            lock (_lock)
            {
                _logger.Info("[VolumeLoad] Before DoRefreshMetadata");
                var stopwatch = Stopwatch.StartNew();
                // Must run first: it sets _volumeHeader, and ReadVolumeData needs that header to
                // size each slice.
                DoRefreshMetadata(acquisitionInfoSource);
                stopwatch.Stop();
                _logger.Info("[VolumeLoad] After DoRefreshMetadata");
                _logger.Info($"[VolumeLoad] DoRefreshMetadata - {stopwatch.Elapsed.TotalSeconds:F2}");

                _logger.Info("[VolumeLoad] Before ReadVolumeData");
                stopwatch = Stopwatch.StartNew();
                _chunks = ReadVolumeData(volumeStream, _volumeHeader.Value);
                stopwatch.Stop();
                _logger.Info("[VolumeLoad] After ReadVolumeData");
                _logger.Info($"[VolumeLoad] ReadVolumeData - {stopwatch.Elapsed.TotalSeconds:F2}");
            }
        }

        /// <see cref="IVolumeModel.Pin"/>
        public void Pin()
        {
            lock (_lock)
            {
                _logger.DebugFormat("Pin() called, pinCount = {0}", _pinCount);

                // Pinning before any data is loaded throws.
                if (_chunks.IsNullOrEmpty())
                {
                    throw new FenterixInvalidOperationException();
                }
                // Only the first Pin pins the chunks; nested Pins only raise the count.
                if (_pinCount == 0)
                {
                    _logger.DebugFormat("Pinning memory chunks..");
                    foreach (var t in _chunks)
                    {
                        t.Pin();
                    }
                }
                _pinCount++;
            }
        }

        /// <see cref="IVolumeModel.Unpin"/>
        public void Unpin()
        {
            lock (_lock)
            {
                _logger.DebugFormat("Unpin() called, pinCount = {0}", _pinCount);
                if (_chunks.IsNullOrEmpty())
                {
                    throw new FenterixInvalidOperationException();
                }
                // Unpin without a matching Pin throws instead of letting the count go negative.
                if (_pinCount == 0)
                {
                    throw new FenterixInvalidOperationException();
                }
                _pinCount--;
                if (_pinCount == 0)
                {
                    _logger.DebugFormat("Unpinning memory chunks..");
                    _chunks.ForEach(chunk => chunk.Unpin());
                }
            }
        }

        /// <see cref="IVolumeModel.GetChunkPointer"/>
        public IntPtr GetChunkPointer(int chunkIndex)
        {
            lock (_lock)
            {
                // Raw pointers are only handed out while the chunks are pinned, so callers must
                // Pin first.
                if (_pinCount == 0)
                {
                    throw new FenterixInvalidOperationException();
                }
                return GetChunk(chunkIndex).GetPointer();
            }
        }

        /// <see cref="IVolumeModel.GetChunkBuffer"/>
        public byte[] GetChunkBuffer(int chunkIndex)
        {
            lock (_lock)
            {
                // Returns the managed buffer, which needs no pin.
                return GetChunk(chunkIndex).GetBuffer();
            }
        }

        /// <see cref="IVolumeModel.GetChunkBuffers"/>
        public byte[][] GetChunkBuffers()
        {
            // C# locks are reentrant for the same thread, so the nested ChunkCount and
            // GetChunkBuffer calls, which take this lock again, do not deadlock.
            lock (_lock)
            {
                var chunkBuffers = new byte[ChunkCount][];
                for (var i = 0; i < ChunkCount; ++i)
                {
                    chunkBuffers[i] = GetChunkBuffer(i);
                }
                return chunkBuffers;
            }
        }

        /// <summary>
        /// Builds one pointer per slice across all chunks. GetChunkPointer throws unless the volume
        /// is pinned, so the volume must stay pinned while the pointers are in use.
        /// </summary>
        public IntPtr[] GetVolumeSlices()
        {
            IntPtr[] slices = new IntPtr[VoxelCountZ];
            // Integer division. One imported chunk with 200 slices gives 200 slices per chunk; 200
            // chunks read from a stream give 1 each.
            int numberOfSlicesPerChunk = VoxelCountZ / ChunkCount;
            int numberOfBytesPerSlice = VoxelCountX * VoxelCountY * BytesPerVoxel;
            for (var i = 0; i < ChunkCount; i++)
            {
                IntPtr chunkBufferPtr = GetChunkPointer(i);

                for (var j = 0; j < numberOfSlicesPerChunk; j++)
                {
                    // Example: a 512 x 512 slice at 2 bytes per voxel is 524288 bytes, so slice j
                    // of a chunk starts j * 524288 bytes past the chunk pointer.
                    slices[(i * numberOfSlicesPerChunk) + j] = chunkBufferPtr + (j * numberOfBytesPerSlice);
                }
            }
            return slices;
        }

        #endregion

        #region Private Methods

        /// <see cref="MediaBaseModel.DoRefreshMetadata"/>
        protected override void DoRefreshMetadata(IAcquisitionInfoSource acquisitionInfoSource)
        {
            AcquisitionInfoSource = acquisitionInfoSource;

            string hardware = acquisitionInfoSource?.AcquisitionInfo.General.Hardware;
            // This is a case-insensitive substring test on the hardware string against a fixed
            // name; missing acquisition info or hardware yields false.
            IsAxeosVolume = hardware?.ToLowerInvariant().Contains("axeos") ?? false;

            MaterialInformation =
                acquisitionInfoSource?.AcquisitionInfo.VolumeSpecific?.MaterialInformation;

            // The non-Try load is used here, unlike in Migrate.
            var volumeContainer = _volumeMetadataGateway.LoadVolumeMetadataContainer(Guid);
            // A null header makes LoadDerivedMetadata take the header stored in the container.
            LoadDerivedMetadata(volumeContainer, volumeHeader: null);
            AssertModelIsValid();
        }

        /// <see cref="MediaBaseModel.StoreDerivedMetadata"/>
        protected override void StoreDerivedMetadata()
        {
            // Nothing is persisted before a header exists.
            if (_volumeHeader == null)
            {
                return;
            }

            var container = new VolumeMetadataContainer
            {
                VolumeHeader = _volumeHeader,
                PanoramaCurve = _panoramaCurve,
            };
            container.PatientPoseRelativeToDevice = _patientPoseRelativeToDevice;
            _volumeMetadataGateway.StoreVolumemetadataContainer(container, Guid);

            var volumeSpecificData = new ExtendedVolumeMetadata
            {
                GrayscaleAdjustment = _effectiveGrayscaleAdjustment,
            };
            // The grayscale adjustment is kept in the namespace, apart from the container;
            // LoadDerivedMetadata reads both back.
            _namespace.StoreMetadataFor<IMediaBaseModel, ExtendedVolumeMetadata>(this, volumeSpecificData);
        }

        /// <summary>
        /// Splits the stream into slice-sized chunks until the stream ends, then closes the stream,
        /// so callers cannot reuse it afterwards.
        /// </summary>
        private static PinableChunk[] ReadVolumeData(Stream volumeStream, VolumeHeader header)
        {
            var chunks = new List<PinableChunk>(header.VoxelCountZ);

            // Uses the same rounding as BytesPerVoxel, because the header is not yet stored in the
            // model here.
            int bytesPerVoxelRoundedUp = (header.BitsPerVoxel + 7) / 8;
            int bytesPerSlice = header.VoxelCountX * header.VoxelCountY * bytesPerVoxelRoundedUp;
            byte[] slice = GetNextSlice(volumeStream, bytesPerSlice);
            while (slice != null)
            {
                chunks.Add(new PinableChunk(slice));
                slice = GetNextSlice(volumeStream, bytesPerSlice);
            }

            volumeStream.Close();

            return chunks.ToArray();
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than requested, so the loop reads until the slice is
        /// full. It returns null at end of stream, even after a partial read, so a trailing partial
        /// slice is dropped. A bytesPerSlice of 0 skips the loop and returns null at once.
        /// </summary>
        private static byte[] GetNextSlice(Stream volumeStream, int bytesPerSlice)
        {
            byte[] slice = null;
            int totalTakenBytes = 0;
            while (totalTakenBytes < bytesPerSlice)
            {
                if (totalTakenBytes == 0)
                {
                    slice = new byte[bytesPerSlice];
                }
                int takenBytes = volumeStream.Read(slice, totalTakenBytes, bytesPerSlice - totalTakenBytes);
                if (takenBytes == 0)
                {
                    return null;
                }
                totalTakenBytes += takenBytes;
            }

            return slice;
        }

        /// <summary>
        /// Builds a default curve from a fixed, mirror-symmetric set of control points in the z = 0
        /// plane. The third argument is the volume depth in mm, for example 0.3 * 400 = 120.
        /// </summary>
        private static PanoramaRegion BuildBasicPanoramacurve(VolumeHeader header)
        {
            var points = new List<Point3D>
                {
                    new Point3D(-53.5, 31.84, 0),
                    new Point3D(-48.73, 16.94, 0),
                    new Point3D(-42.02, 3.89, 0),
                    new Point3D(-33.37, -7.05, 0),
                    new Point3D(-28.55, -17.63, 0),
                    new Point3D(-23.5, -37.31, 0),
                    new Point3D(-15.39, -60.29, 0),
                    new Point3D(0, -66.07, 0),
                    new Point3D(15.39, -60.29, 0),
                    new Point3D(23.5, -37.31, 0),
                    new Point3D(28.55, -17.63, 0),
                    new Point3D(33.37, -7.05, 0),
                    new Point3D(42.02, 3.89, 0),
                    new Point3D(48.73, 16.94, 0),
                    new Point3D(53.5, 31.84, 0),
                };
            return new PanoramaRegion(new Vector3D(0, 0, 1), 30, header.VoxelSizeZ * header.VoxelCountZ, new FenterixSpline(points));
        }

        /// <summary>
        /// Without an acquisition origin, a neutral pose flagged as fallback is returned. Otherwise
        /// the pose has no rotation and only a translation.
        /// </summary>
        private static ValueWithFallback<Pose3D> ComputeVolumePoseRelativeToDevice(IAcquisitionInfo acquisitionInfo, VolumeHeader volumeHeader)
        {
            if (acquisitionInfo?.VolumeSpecific?.SpatialInformation.Origin == null)
            {
                return new ValueWithFallback<Pose3D>(Pose3D.Neutral, isFallbackValue: true);
            }

            // Half the physical size on each axis; for example, a voxel size of 0.2 with 500
            // voxels gives 50.
            var boundsCenter = new Vector3D(
                x: 0.5 * volumeHeader.VoxelSizeX * volumeHeader.VoxelCountX,
                y: 0.5 * volumeHeader.VoxelSizeY * volumeHeader.VoxelCountY,
                z: 0.5 * volumeHeader.VoxelSizeZ * volumeHeader.VoxelCountZ);

            var spatialInformation = acquisitionInfo.VolumeSpecific.SpatialInformation;
            var originPoint = spatialInformation.Origin.Value + boundsCenter; // 'Origin' is not at the center of the bounding box!
            // Position = origin + bounds center − incisal point, with the incisal point taken from
            // the acquisition data when present and from a hardware-based default otherwise.
            var positionLocation = -(spatialInformation.IncisalPoint ?? GetFallbackIncisalPoint(acquisitionInfo.General)) + originPoint;
            return new ValueWithFallback<Pose3D>(new Pose3D(0, 0, 0, positionLocation.X, positionLocation.Y, positionLocation.Z), false);
        }

        /// <summary>
        /// Picks one of two fixed vectors according to whether the upper-cased hardware string
        /// contains a specific device name; null hardware is treated as empty and gets the second
        /// vector.
        /// </summary>
        private static Vector3D GetFallbackIncisalPoint(IGeneralAcquisitionInfo xrayDevice)
        {
            return (xrayDevice.Hardware ?? string.Empty).ToUpper().Contains("GALILEOS")
                ? new Vector3D(0, -43.0, -18.7)
                : new Vector3D(0, -43.0, 14.3);
        }

        /// <summary>
        /// Prefers the "overall" entry, then falls back to the first entry in dictionary
        /// enumeration order, which Dictionary does not guarantee. It returns null for a null or
        /// empty dictionary.
        /// </summary>
        private static PanoramaRegion TryBuildExternalPanoramaCurve(Dictionary<string, PanoramaRegion> namedPanoramaRegions)
        {
            if (namedPanoramaRegions == null)
            {
                return null;
            }

            if (namedPanoramaRegions.TryGetValue("overall", out PanoramaRegion panoramaCurve))
            {
                return panoramaCurve;
            }

            return namedPanoramaRegions.Count > 0 ? namedPanoramaRegions.First().Value : null;
        }

        private void CreateDerivedMetadataFromPinableChunks(VolumeHeader volumeHeader, PinableChunk[] chunks)
        {
            // Sums the buffer lengths; CreateDerivedMetadataInternal below assigns the same value
            // again.
            CalculatedMemorySize = (ulong)chunks.Sum(chunk => chunk.GetBuffer().Length);

            ImportHash = CreateImportHashFromChunks(chunks);
            CreateDerivedMetadataInternal(CalculatedMemorySize, volumeHeader);
        }

        private string CreateImportHashFromChunks(PinableChunk[] chunks)
        {
            // Only the middle chunk is hashed: 5 chunks give index 2, and 4 chunks also give index
            // 2. An empty array throws IndexOutOfRangeException.
            byte[] sourceArray = chunks[chunks.Length / 2].GetBuffer();
            int length = sourceArray.Length;
            byte[] array = new byte[length];
            Array.Copy(sourceArray, 0, array, 0, length);
            return MediaHashCalculator.ComputeHash(array);
        }

        private void CreateDerivedMetadataInternal(ulong length, VolumeHeader volumeHeader)
        {
            CalculatedMemorySize = length;
            _volumeHeader = volumeHeader;

            // Import and Migrate assign AcquisitionInfoSource before reaching here; missing volume
            // info leaves a neutral head pose.
            this._patientPoseRelativeToDevice = AcquisitionInfo?.VolumeSpecific?.HeadPose ?? Pose3D.Neutral;

            _volumePoseRelativeToDevice = ComputeVolumePoseRelativeToDevice(AcquisitionInfo, volumeHeader);

            var volumeSpecificAcqInfo = AcquisitionInfo?.VolumeSpecific;

            // Find PanoramaCurve
            var namedPanoramaRegions = volumeSpecificAcqInfo?.NamedPanoramaRegions;
            var externalPanoramaCurve = TryBuildExternalPanoramaCurve(namedPanoramaRegions);
            // The header was assigned above, so the auto-adjustment, which reads the voxel
            // properties, can run. The adjustment runs only when no external curve exists.
            _panoramaCurve = externalPanoramaCurve ?? AutoadjustPanoramacurve(BuildBasicPanoramacurve(_volumeHeader.Value));

            var boneReferenceValue = 1600;
            // Find and set grayscale adjustment
            var simpleMaterialInformation = volumeSpecificAcqInfo?.SimpleMaterialInformation;
            if (simpleMaterialInformation != null)
            {
                _logger.Info("Retrieved SimpleMaterialInformation of VolumeSpecific AquisitionInfo");
                _logger.Info($"Apply retrieved structure offset of {simpleMaterialInformation.StructureOffset} to " +
                                $"boneShiftValue of GrayScaleAdjustment.");
                // Worked example: a structure offset of 100 lowers the reference from 1600 to
                // 1500.
                boneReferenceValue -= simpleMaterialInformation.StructureOffset;
            }
            // AssertModelIsValid later requires this value to be above 0 and below
            // 2^DataBitsPerVoxel; with 12 data bits, 1600 passes against 4096.
            _effectiveGrayscaleAdjustment = new GrayscaleAdjustment(0.5, 1.0, boneReferenceValue);
        }

        /// <summary>
        /// Shifts the curve along Y, keeping its X translation, so its lowest transformed control
        /// point lands at an offset taken from the volume algorithms. For example, with VoxelSizeY
        /// * VoxelCountY = 100 and a returned X of 60, xOffset is -50 + 60 = 10; if the lowest Y is
        /// -66.07, the new Y translation is 76.07.
        /// </summary>
        private PanoramaRegion AutoadjustPanoramacurve(PanoramaRegion panoramaCurve)
        {
            //Central incisor's position in image space
            var frontDentalOffsetPoint = _createVolumeAlgorithms().CalculateFrontTeethOffset(this, out var _);
            double xOffset = -(VoxelSizeY * VoxelCountY) / 2 + frontDentalOffsetPoint.X;
            double curveOffset = xOffset - panoramaCurve.Spline.TransformedControlPoints.Min(point3D => point3D.Y);
            var translation = new Vector(panoramaCurve.Spline.TranslationXY.X, curveOffset);
            panoramaCurve = panoramaCurve.ChangeSplineTranslation(translation);
            return panoramaCurve;
        }

        private void LoadDerivedMetadata(VolumeMetadataContainer container, VolumeHeader? volumeHeader)
        {
            // A header passed in wins over the stored one.
            _volumeHeader = volumeHeader ?? container.VolumeHeader;
            _panoramaCurve = container.PanoramaCurve;
            _patientPoseRelativeToDevice = container.PatientPoseRelativeToDevice;
            // The volume pose is recomputed from the acquisition info each time rather than read
            // from storage.
            _volumePoseRelativeToDevice = ComputeVolumePoseRelativeToDevice(AcquisitionInfo, _volumeHeader.Value);

            var volumeSpecificData =
                _namespace.LoadMetadataFor<IMediaBaseModel, ExtendedVolumeMetadata>(this);

            _effectiveGrayscaleAdjustment = volumeSpecificData.GrayscaleAdjustment;
        }

        /// <summary>
        /// Checks header consistency and the bone reference range through Assertion.IsTrue. For
        /// example, 16 bits per voxel with 12 data bits passes the bit checks, since 2 * 8 &gt;= 16
        /// and 16 &gt;= 12.
        /// </summary>
        private void AssertModelIsValid()
        {
            Assertion.IsTrue(VoxelCountX > 0, "Volume VoxelCountX must be > 0.");
            Assertion.IsTrue(VoxelCountY > 0, "Volume VoxelCountY must be > 0.");
            Assertion.IsTrue(VoxelCountZ > 0, "Volume VoxelCountZ must be > 0.");
            Assertion.IsTrue(VoxelSizeX > 0, "Volume VoxelSizeX must be > 0.");
            Assertion.IsTrue(VoxelSizeY > 0, "Volume VoxelSizeY must be > 0.");
            Assertion.IsTrue(VoxelSizeZ > 0, "Volume VoxelSizeZ must be > 0.");
            Assertion.IsTrue(BytesPerVoxel * 8 >= BitsPerVoxel, "Volume BytesPerVoxel * 8 must be >= Volume BitsPerVoxel.");
            Assertion.IsTrue(BitsPerVoxel > 0, "Volume BitsPerVoxel must be > 0.");
            Assertion.IsTrue(DataBitsPerVoxel > 0, "Volume DataBitsPerVoxel must be > 0.");
            Assertion.IsTrue(BitsPerVoxel >= DataBitsPerVoxel, "Volume BitsPerVoxel must be >= Volume DataBitsPerVoxel.");
            Assertion.IsTrue(EffectiveGrayscaleAdjustment.BoneReferenceValue > 0, "Volume BoneReferenceValue must be > 0.");
            Assertion.IsTrue(EffectiveGrayscaleAdjustment.BoneReferenceValue < (1 << DataBitsPerVoxel), "Volume BoneReferenceValue must be < " + (1 << DataBitsPerVoxel) + ".");
        }

        private PinableChunk GetChunk(int chunkIndex)
        {
            // With 3 chunks, the message gives the valid range as [0,2].
            if (chunkIndex < 0 || chunkIndex >= _chunks.Length)
            {
                throw new FenterixInvalidArgumentException(string.Format("ChunkIndex is out of range. Valid range is [0,{0}].", (_chunks.Length - 1)), nameof(chunkIndex), chunkIndex);
            }
            return _chunks.ElementAt(chunkIndex);
        }

        private Rect3D ComputeExtent()
        {
            AssertModelIsValid();
            double xSize = VoxelSizeX * VoxelCountX;
            double ySize = VoxelSizeY * VoxelCountY;
            double zSize = VoxelSizeZ * VoxelCountZ;
            // The box is centered on the origin: a size of 0.2 * 500 = 100 mm spans -50 to 50 on
            // that axis.
            return new Rect3D(-xSize / 2, -ySize / 2, -zSize / 2, xSize, ySize, zSize);
        }
        #endregion
    }
}
