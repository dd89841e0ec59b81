/*
 * Attaches a computed raster image to an existing scan and returns the stored result as an
 * application-service DTO. InitializeFacadeConsumers puts Attach into the static
 * ServiceFacade.AttachComputedRasterImageOverride hook, and the hook holds this instance and its
 * injected services. Attach first loads the scan tree and checks its shape. It then creates and
 * imports the new image, saves it under a media lock and sends an import notification. Finally it
 * reads the image's summary back through the gateway and builder, and ToMediaInfo and
 * ToAppServiceDto flatten that summary into a MediaInfo.
 */
namespace Evvovik.Api.AppServices.V2.Internal.Client.AttachHelper
{
  using VelnoLin.Api.NotificationService.V1;
  using VelnoLin.Business.MediaManagement.Contracts;
  using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
  using VelnoLin.Business.MediaManagement.Contracts.Locking;
  using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
  using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
  using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
  using VelnoLin.Common;
  using VelnoLin.Tools;
  using VelnoLin.Tools.Extensions.Container.Contracts;
  using VelnoLin.Tools.Extensions.Media.Contracts;

  using Evvovik.Api.AppServices.V2.Client;
  using Evvovik.Api.AppServices.V2.Types.Media;
  using Evvovik.MediaStorage;
  using Evvovik.Sidexis.Business.Common.Contracts;
  using Evvovik.Sidexis.Business.Common.Contracts.Import;
  using System;
  using System.Linq;
  using System.Windows.Media;

  /// <summary>
  ///   Common client FENTERIX stub implementation.
  /// </summary>
  [FenterixFacadeContext(VelnoLin.Tools.Extensions.Modularity.ModuleExecutionContext.Server, VelnoLin.Tools.Extensions.Modularity.ModuleExecutionContext.Client)]
  internal class CommonFenterixClientFacadeStubV2 : FenterixFacadeStub
  {
    private readonly IMediaFactory _mediaFactory;
    private readonly IMediaManager _mediaManager;
    private readonly INotificationClient _notificationClient;
    private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
    private readonly IMediaLockHelper _mediaLockHelper;
    private readonly IMediaSummaryGateway _mediaSummaryGateway;

    /// <summary>
    /// Stores the injected services as given; none are checked for null here, so a missing one only
    /// surfaces when Attach uses it.
    /// </summary>
    public CommonFenterixClientFacadeStubV2(
      IMediaFactory mediaFactory,
      IMediaManager mediaManager,
      INotificationClient notificationClient,
      IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
      IMediaLockHelper mediaLockHelper,
      IMediaSummaryGateway mediaSummaryGateway)
    {
      this._mediaFactory = mediaFactory;
      this._mediaManager = mediaManager;
      this._notificationClient = notificationClient;
      this._mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
      this._mediaLockHelper = mediaLockHelper;
      this._mediaSummaryGateway = mediaSummaryGateway;
    }

    /// <inheritdoc />
    public override void RegisterComponents(IFenterixContainer container)
    {
      // do nothing
    }

    /// <inheritdoc />
    public override void InitializeFacadeConsumers(IFenterixContainer container)
    {
      // Assigning replaces any handler already in the hook.
      ServiceFacade.AttachComputedRasterImageOverride = this.Attach;
    }

    private RasterImageAcquiredInfo Attach(Guid scanGuid, RasterImageAttachInfo rasterImageAcquisitionInfo, byte[] pixelData)
    {
      var info = rasterImageAcquisitionInfo;

      var root = this._mediaManager.LoadTree(this._mediaManager.GetMediaModel<IScanModel>(scanGuid));
      // ToList takes the children once, so both checks and the Single lookup below run over the
      // same snapshot.
      var all = root.GetAllChildrenModels().ToList();
      if (!all.All(it => it is IRasterImageModel))
      {
        throw new Exception("Cannot attach a computed image - not all children are raster images.");
      }

      // A scan with no children passes the raster check, because All is true on an empty sequence,
      // but fails here with a count of 0; two initial images fail with a count of 2.
      if (all.Count(it => it.IsInitial) != 1)
      {
        throw new Exception("Cannot attach a computed image - exactly one initial images is required.");
      }

      // After the two checks this Single cannot fail: every child is a raster image and exactly
      // one of them is initial.
      var initial = all.OfType<IRasterImageModel>().Single(it => it.IsInitial);

      // The new image reuses the initial image's logical name and is marked non-initial, so the
      // exactly-one-initial check still passes on a later attach to the same scan; AddChild
      // changes only the loaded tree until SaveTree runs.
      var newRasterImageModel = this._mediaFactory.CreateMediaModel<IRasterImageModel>(initial.MediaDescriptor.LogicalName);
      newRasterImageModel.IsInitial = false;
      newRasterImageModel.Name = info.MediaName;
      newRasterImageModel.CreationTimeStamp = info.CreationTime;
      ((INewMediaBaseModel)root).AddChild(newRasterImageModel);

      // A null GeneralAcquisitionInfo would throw inside its mapping, while a null
      // OrientationMarker just leaves the marker null on the new record.
      var acquisitionInfoNew = new AcquisitionInfoS42();
      info.GeneralAcquisitionInfo.MapValuesTo(acquisitionInfoNew);
      info.OrientationMarker.MapValuesTo(acquisitionInfoNew);

      // The auto-correction block is optional; without it AutoCal keeps the new record's default.
      if (info.AutoCorrAcquisitionInfo != null)
        info.AutoCorrAcquisitionInfo.MapValuesTo(acquisitionInfoNew);

      // The header passes null physical pixel sizes, unlike the ToFenterix header mapping; an
      // unsupported pixel format throws here, before anything is saved.
      newRasterImageModel.Import(
        pixelData,
        new RasterImageHeader(info.ImageHeader.PixelWidth, info.ImageHeader.PixelHeight, info.ImageHeader.PixelFormat.ToWpfPixelFormat(), null, null),
        new AcquisitionInfoSource(acquisitionInfoNew, isImport: false));

      // The lock is taken on the scan's root node and released when the using block disposes it,
      // so it covers only the save.
      using (this._mediaLockHelper.TryLockMedia(root.RootNode))
      {
        newRasterImageModel.RootNode.SaveTree();
      }

      // Only the new image's Guid is announced; the last argument is true only when
      // WasTriggeredByUser is exactly false.
      this._notificationClient.Inform(new ImportFinishedNotification(new[] { newRasterImageModel.Guid }, Guid.Empty, info.RequestingStationName, info.WasTriggeredByUser == false));

      // The summary is re-read from storage after the save and notification, so if Single finds no
      // matching computed-image container, or more than one, it throws when the image is already
      // stored.
      var mediaSummaryContainers = this._mediaSummaryContainerBuilder.BuildContainer(this._mediaSummaryGateway.GetSummarySet(newRasterImageModel.Guid)).ToList();
      var result = mediaSummaryContainers.OfType<IComputedRasterImageContainer>().Single(it => it.RasterImage.Guid == newRasterImageModel.Guid);

      // PatientInfo is left null and the URL fields come back as empty strings, so callers get
      // identifiers, names and descriptors but no links.
      return new RasterImageAcquiredInfo
               {
                 PatientInfo = null,
                 RasterImageSummary = ToMediaInfo(root.RootNode.Patient.Guid, result),
                 ScanGuid = result.TryGetScan().Guid
               };
    }

    private static MediaInfo ToMediaInfo(Guid? patientId, IMediaSummaryContainer container)
    {
      return ToAppServiceDto(container, string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// Findings is always an empty array, and AnatomicRegions is copied into a new array, so the
    /// DTO shares no collection with the summary.
    /// </summary>
    private static MediaInfo ToAppServiceDto(IMediaSummaryContainer that, string previewImageUrl, string url, string acquisitionInfoUrl)
    {
      return new MediaInfo
               {
                 Id = that.Info.Guid,
                 ContainerHash = that.Info.Hash,
                 Name = that.Info.Name,
                 CreationTimeStamp = that.Info.CreationTimeStamp,
                 Descriptor = that.Info.MediaDescriptor.ToAppServiceDto(),
                 IsXRay = that.Info.IsXRay,
                 AnatomicRegions = that.Info.AnatomicRegions.ToArray(),
                 Findings = new FindingInfo[0],
                 PreviewImageUrl = previewImageUrl,
                 Url = url,
                 AcquisitionInfoUrl = acquisitionInfoUrl
               };
    }
  }
}
