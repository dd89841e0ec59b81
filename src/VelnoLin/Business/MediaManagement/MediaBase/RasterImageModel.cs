/*
 * A single-frame raster image model that holds one pixel image and its header, a view rotation and
 * mirroring, and a data filter plugin chosen from the acquisition info. Import hashes the raw
 * bytes and records whether the image was made on site, then calls Load. Load refreshes metadata,
 * builds the image, checks the lookup table against the bit depth and records the memory size.
 * Refreshing metadata may adopt the source's unfiltered image, picks the plugin again and reads
 * stored rotation and mirroring from the namespace that StoreDerivedMetadata writes to. A PNG
 * snapshot is rendered and saved at most once per path.
 */
namespace VelnoLin.Business.MediaManagement.MediaBase;

using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.Rendering;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Quatato.Utilities;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using RasterImageHeader = VelnoLin.Tools.Extensions.Media.Contracts.RasterImageHeader;

public sealed class RasterImageModel : MediaBaseModel, IRasterImageModel, IRasterImageModelInternal
{
    private readonly INamespace               _namespace;
    private readonly IFilterLocator           _dataFilterLocator;
    private readonly FenterixRasterImageSoftwareRenderer _renderer;
    /// <summary>
    /// Starts as the identity plugin and is replaced on each metadata refresh;
    /// GetDefaultSourceInstance builds its filterable source from whatever plugin is current.
    /// </summary>
    private          IFenterixDataFilterPlugin _filterPluginInstance;
    private          double                         _rotation;
    private          AxisAligned2DMirroring         _mirroring;
    /// <summary>
    /// Guards only this class's cleanup; the base Dispose still runs on every call.
    /// </summary>
    private          bool                           _disposed;


    public RasterImageModel(
        IFenterixContainer container,
        ILocker locker,
        IOrderManager orderManagementFacade,
        IFindingDataService findingDataService,
        IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
        ILoaderSaverLocator loaderSaverLocator,
        INamespaceRepository namespaceRepository,
        ILoggerService loggerService,
        IRenderService renderService,
        IFilterLocator filterLocator)
        : base(container, locker, loggerService,
               loaderSaverLocator, orderManagementFacade,
               mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
    {
        // Both the load and the store of derived metadata use this namespace, so rotation and
        // mirroring round-trip through it.
        _namespace = namespaceRepository.GetNamespaceFor(MediaBaseModelConstants.GenericMetadataNamespaceName);
        _dataFilterLocator = filterLocator;
        _renderer = new FenterixRasterImageSoftwareRenderer(filterLocator);
        _filterPluginInstance = IdentityFilterPlugin.Instance;
        DataFileExtension = ".dcm";
    }

    /// <summary>
    /// The setter raises the change notification even when the value does not change. The value is
    /// not persisted until StoreDerivedMetadata runs.
    /// </summary>
    public double Rotation
    {
        get => _rotation;
        set
        {
            _rotation = value;
            this.RaisePropertyChanged("Rotation");
        }
    }

    public AxisAligned2DMirroring Mirroring
    {
        get => _mirroring;
        set
        {
            _mirroring = value;
            RaisePropertyChanged("Mirroring");
        }
    }

    /// <summary>
    /// Returns null when either AcquisitionInfo or its AutoCorr is null.
    /// </summary>
    public AutoCorrModel? AutoCorrection
    {
        get
        {
            var autoCorr = AcquisitionInfo?.AutoCorr;

            if (autoCorr == null)
            {
                return null;
            }

            return autoCorr;
        }
    }

    public IFenterixRasterImage? DefaultRasterImage { get; private set; }

    public override string DefaultFileType => "DICOM.SingleFrame";

    public IFilteredRasterImageSource GetDefaultSourceInstance() =>
        _filterPluginInstance.BuildFilterableImageSource(this);

    /// <summary>
    /// A null isImport leaves WasCreatedOnSite unchanged, and true marks the image as not created
    /// on site. The hash is taken from the bytes as passed in, before Load runs.
    /// </summary>
    public void Import(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource? acquisitionInfoSource,
        bool? isImport)
    {
        if (isImport.HasValue)
        {
            WasCreatedOnSite = !isImport.Value;
        }

        ImportHash = MediaHashCalculator.ComputeHash(pixelData);

        Load(pixelData, header, acquisitionInfoSource);
    }

    public override bool IsAllowedToSetCustomDap
    {
        get
        {
            // Single-frame high-resolution fluoro images never allow a custom DAP. All other
            // classifications defer to the base rule.
            if (MediaDescriptor.Classification ==
                VelnoLin.Tools.Extensions.Media.MediaClassification.SingleFrameHighResolutionFluoro)
            {
                return false;
            }

            return base.IsAllowedToSetCustomDap;
        }
    }

    public void Load(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource? acquisitionInfoSource)
    {
        // Refresh runs first, so any unfiltered image it adopts is then replaced by the image
        // built from pixelData. Its lookup-table check saw the old image, or none, so the check is
        // repeated against the new header.
        DoRefreshMetadata(acquisitionInfoSource);

        DefaultRasterImage = new FenterixRasterImage(header, pixelData);

        ValidateOrFixLut(AcquisitionInfo);

        // Counts only the pixel buffer's length and not the header.
        CalculatedMemorySize = (ulong)DefaultRasterImage.PixelData.Length;
    }

    public override void CreateSnapshotIfNecessary()
    {
        if (!IsLoaded)
        {
            Load();
        }

        // Any() gives null when any link in the chain is null. The snapshot is skipped only when
        // the parameter list exists and is empty, so a missing configuration still renders.
        var viewFilterParameter = AcquisitionInfo?.MediaFrameConfiguration?.ViewFilterParameter?.Any();

        if (viewFilterParameter.HasValue && !viewFilterParameter.Value)
        {
            return;
        }

        var fileName = VelnoLin.Data.Dto.DtoExtensions.BuildSnapshotPath(this.MediaBase!);

        if (fileName == string.Empty)
        {
            return;
        }

        // An existing snapshot is never overwritten.
        if (ChunkService.Exists(fileName))
        {
            return;
        }

        var stream = _renderer.Render(this, false, false, 0, 0, 1.0).ToBitmapSource().ToPngStream();

        ChunkService.Save(fileName, stream!);
    }

    protected override void DoRefreshMetadata(IAcquisitionInfoSource? acquisitionInfoSource)
    {
        // We've got a new source image
        var unfilteredImage = acquisitionInfoSource?.UnfilteredImage;
        // ReferenceEquals compares buffer identity. A source that wraps the same buffer is
        // ignored, while a different buffer is adopted even if its content is equal.
        if (unfilteredImage != null && !ReferenceEquals(unfilteredImage.PixelData, DefaultRasterImage?.PixelData))
        {
            DefaultRasterImage = unfilteredImage;
        }

        // The source changes in general since we need to recreate filter instances
        AcquisitionInfoSource = acquisitionInfoSource;

        // Runs after the source is replaced, so the new acquisition info's lookup table is the one
        // checked.
        ValidateOrFixLut(AcquisitionInfo);

        _filterPluginInstance = GetFilterPluginInstance();

        // Overwrites the rotation and mirroring fields directly, so no property change is raised
        // for them.
        LoadDerivedMetadata();
    }

    protected override void StoreDerivedMetadata()
    {
        // Without an image nothing is stored, and earlier stored metadata stays as it was.
        if (DefaultRasterImage == null)
        {
            return;
        }

        var metadata = new RasterImageMetadata
        {
            Header   = DefaultRasterImage.Header,
            Rotation = _rotation,
            Mirroring = _mirroring,
        };

        _namespace.StoreMetadataFor<IMediaBaseModel, RasterImageMetadata>(this, metadata);
    }

    /// <summary>
    /// The lookup table needs one entry per pixel value: 256 for 8-bit and 65536 for 16-bit. A
    /// table of 1024 entries on an 8-bit image is cleared. Other bit depths are not checked, and
    /// clearing happens only when the configuration is the concrete MediaFrameConfiguration type.
    /// </summary>
    private void ValidateOrFixLut(IAcquisitionInfo acquisitionInfo)
    {
        var lut = acquisitionInfo?.MediaFrameConfiguration?.LUT;

        if (lut is null)
        {
            return;
        }

        if (DefaultRasterImage is null)
        {
            return;
        }

        var bitsPerPixel = DefaultRasterImage.Header.Format.BitsPerPixel;

        if ((bitsPerPixel == 8 && lut.Length != 256) || (bitsPerPixel == 16 && lut.Length != 65536))
        {
            if (acquisitionInfo.MediaFrameConfiguration is VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.MediaFrameConfiguration configuration)
            {
                configuration.LUT = null;
            }
        }
    }

    private void LoadDerivedMetadata()
    {
        var metadata = _namespace.LoadMetadataFor<IMediaBaseModel, RasterImageMetadata>(this);

        _rotation = metadata.Rotation;
        _mirroring = metadata.Mirroring;
    }

    /// <summary>
    /// Falls back to the identity plugin when there are no filter parameters or when the locator
    /// finds no plugin for them.
    /// </summary>
    private IFenterixDataFilterPlugin GetFilterPluginInstance()
    {
        var filterHandle = AcquisitionInfo?.DataFilterParameters;

        if (filterHandle == null)
        {
            return IdentityFilterPlugin.Instance;
        }

        var plugin = _dataFilterLocator.TryGetDataFilterPlugin(filterHandle);

        return plugin ?? IdentityFilterPlugin.Instance;
    }

    protected override void Dispose(bool disposing)
    {
        // The base is disposed before the guard. The image is disposed only on the first call that
        // has disposing set to true.
        base.Dispose(disposing);

        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            DefaultRasterImage?.Dispose();
        }

        _disposed = true;
    }
}
