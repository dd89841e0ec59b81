/*
 * Wires the Evvovik imaging components into the Fenterix container in two phases.
 * ConfigureContainer registers the gateways, the load facade, the locators, and the media loaders
 * and savers used to decode and encode media. InitializeComponents then registers the file
 * importers and exporters, and defines typed external metadata in two namespaces of the resolved
 * namespace repository. It finishes with the volume loaders and savers and a few directly
 * resolvable helpers.
 */
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.MediaImExport.FileExport;
using Evvovik.MediaImExport.FileExport.EvvovikTiff;
using Evvovik.MediaImExport.FileImport;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.FileImport.DicomDir;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using Evvovik.MediaStorage.Load;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Save;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations;

/// <summary>
/// Registers the imaging media gateways, codecs, importers, exporters and typed external metadata
/// for the Evvovik components.
/// </summary>
public class BootstrapperEvvovikConfiguration : FenterixBootstrapperConfigurationBase
{
    public override void ConfigureContainer(IFenterixContainer container)
    {
        // The gateway has a singleton lifetime, and both the concrete class and its interface are
        // set as roles. Consumers can therefore request either type.
        container.Fluent(c => 
            c.RegisterType<AcquisitionInfoGateway>()
                .SetRole<AcquisitionInfoGateway>()
                .SetRole<IAcquisitionInfoGateway>()
                .Singleton());

        // No lifetime is set here, unlike the two fluent registrations, so the container's default
        // applies.
        container.Register<IAcquisitionInfoPatchGateway, AcquisitionInfoPatchGateway>();
  
        container.Fluent(c =>
            c.RegisterType<MediaBaseLoadFacade>()
                .SetRole<MediaBaseLoadFacade>()
                .SetRole<IMediaBaseLoadFacade>()
                .Singleton());

        container.Register<ILoaderSaverLocator, LoaderSaverLocator>();

        // Decoders and encoders are registered in this phase, while importers and exporters wait
        // for InitializeComponents.
        RegisterDecoders(container);
        RegisterEncoders(container);

        container.Register<IImporterLocator, ImporterLocator>();
        container.Register<IExporterLocator, ExporterLocator>();
        container.Register<IImporterExporterLocator, ImporterExporterLocator>();
        container.Register<RescueExport>();
    }

    /// <summary>
    /// This method resolves INamespaceRepository from the container, so that repository must
    /// already be registered when it runs.
    /// </summary>
    public override void InitializeComponents(IFenterixContainer container)
    {
        RegisterImporters(container);
        RegisterExporters(container);

        // Register all external metadata
        INamespaceRepository repository = container.Resolve<INamespaceRepository>();
        // Each DefineTypedMetadata call pairs a model interface with a metadata class under a
        // model-name string and a key. Where the key uses nameof, it tracks the class name; for
        // example, nameof(DicomRawInfo) yields "DicomRawInfo".
        INamespaceBuilder appMeta = repository.DefineNamespaceFor("Evvovik.Business.Codecs");
        appMeta.DefineTypedMetadata<IMediaBaseModel, AcquisitionInfoS42>("IMediaBaseModel", "AcquisitionInfoS41");
        appMeta.DefineTypedMetadata<IMediaBaseModel, EvvovikTiffRawInfo>("IMediaBaseModel", nameof(EvvovikTiffRawInfo));
        appMeta.DefineTypedMetadata<IMediaBaseModel, DicomRawInfo>("IMediaBaseModel", nameof(DicomRawInfo));
        appMeta.DefineTypedMetadata<IMediaBaseModel, AcquisitionRawInfo>("IMediaBaseModel", nameof(AcquisitionRawInfo));
        appMeta.DefineTypedMetadata<IMediaBaseModel, AcquisitionInfoPatch>("IMediaBaseModel", nameof(AcquisitionInfoPatch));

        // The legacy namespace gets one metadata class per model interface: media base, scan,
        // volume, mesh, texture sequence, surface, CAD/CAM case, raster image and order.
        INamespaceBuilder legacyMeta = repository.DefineNamespaceFor("ExternalLegacyMetadata");
        legacyMeta.DefineTypedMetadata<IMediaBaseModel, LegacyMetadataMediaBase>("IMediaBaseModel", nameof(LegacyMetadataMediaBase));
        legacyMeta.DefineTypedMetadata<IScanModel, LegacyMetadataScan>("IScanModel", nameof(LegacyMetadataScan));
        legacyMeta.DefineTypedMetadata<IVolumeModel, LegacyMetadataVolume>("IVolumeModel", nameof(LegacyMetadataVolume));
        legacyMeta.DefineTypedMetadata<IMeshModel, LegacyMetadataMesh>("IMeshModel", nameof(LegacyMetadataMesh));
        legacyMeta.DefineTypedMetadata<ITextureSequenceModel, LegacyMetadataTextureSequence>("ITextureSequenceModel", nameof(LegacyMetadataTextureSequence));
        legacyMeta.DefineTypedMetadata<ISurfaceModel, LegacyMetadataSurface>("ISurfaceModel", nameof(LegacyMetadataSurface));
        legacyMeta.DefineTypedMetadata<ICadCamCaseModel, LegacyMetadataCadCamCase>("ICadCamCaseModel", nameof(LegacyMetadataCadCamCase));
        legacyMeta.DefineTypedMetadata<IRasterImageModel, LegacyMetadataRasterImage>("IRasterImageModel", nameof(LegacyMetadataRasterImage));
        legacyMeta.DefineTypedMetadata<IOrderModel, LegacyMetadataApp>("IOrderModel", nameof(LegacyMetadataApp));

        // Volume loaders and savers go through their own registration calls, separate from the
        // media loaders in RegisterDecoders.
        container.RegisterVolumeLoader<DicomMultiFrameLoader>();
        container.RegisterVolumeLoader<EvvovikVolumeLoader>();
        container.RegisterVolumeSaver<DicomMultiFrameSaver>();

        container.Register<DDImageMetadataConverter>();
        // DicomSingleFrameSaver was already registered as a media saver in RegisterEncoders. This
        // plain registration also lets it be resolved by its concrete type.
        container.Register<DicomSingleFrameSaver>();
    }

    private static void RegisterDecoders(IFenterixContainer container)
    {
        container.RegisterMediaLoader<BitmapLoader>();
        container.RegisterMediaLoader<DicomSingleFrameLoader>();
        container.RegisterMediaLoader<ObjLoader>();
        container.RegisterMediaLoader<EvvovikTiffLoader>();
    }

    private static void RegisterEncoders(IFenterixContainer container)
    {
        container.RegisterMediaSaver<BitmapSaver>();
        container.RegisterMediaSaver<DicomSingleFrameSaver>();
        container.RegisterMediaSaver<ObjSaver>();
    }

    private static void RegisterImporters(IFenterixContainer container)
    {
        container.RegisterImporter<BitmapFileImporter>();
        container.RegisterImporter<EvvovikTiffFileImporter>();
        container.RegisterImporter<DicomDirFileImporter>();
        container.RegisterImporter<DicomSingleFrameFileImporter>();

        container.RegisterImporter<StlToCadCamCaseImporter>();
        // The same class is also registered under IStlToCadCamCaseImporter, so it can be resolved
        // by that interface as well as through the importer registration above.
        container.Register<IStlToCadCamCaseImporter, StlToCadCamCaseImporter>();

        container.RegisterImporter<DicomMultiFrameFileImporter>();

        // Register the volume file importer as a possible DICOM directory importer. 
        RegisterDirectoryImporter<EvvovikVolumeFileImport>(container);

        // The third-party importer is bound to its interface here, with no importer or
        // directory-importer registration.
        container.Register<IThirdPartyImporter, ThirdPartyImporter>();

        // DicomSingleFrameFileImporter, already registered as an importer above, is added as a
        // second directory importer keyed "DicomSingleFrameFileImporter".
        RegisterDirectoryImporter<DicomSingleFrameFileImporter>(container);
    }

    /// <summary>
    /// Registers an <see cref="IMediaDirectoryFileImporter"/> with the class' name.
    /// </summary>
    /// <param name="container">DI container to register to.</param>
    public static void RegisterDirectoryImporter<TDecoder>(IFenterixContainer container) where TDecoder : IMediaDirectoryFileImporter
    {
        // Type.Name excludes the namespace, so for EvvovikVolumeFileImport the registration key is
        // "EvvovikVolumeFileImport".
        string typeName = typeof(TDecoder).Name;

        // The name distinguishes the multiple IMediaDirectoryFileImporter registrations from one
        // another.
        container.Register<IMediaDirectoryFileImporter, TDecoder>(typeName);
    }

    private static void RegisterExporters(IFenterixContainer container)
    {
        // Only bitmap and Evvovik TIFF have file exporters.
        container.RegisterExporter<BitmapFileExporter>();
        container.RegisterExporter<EvvovikTiffFileExporter>();
    }
}
