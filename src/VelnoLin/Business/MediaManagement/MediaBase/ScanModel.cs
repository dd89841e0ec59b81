/*
 * Keeps track of whether a Scan media item's preview image needs rebuilding, on top of the shared
 * media base model. A private dirty flag starts set and is set again by InvalidatePreviewImage. It
 * is cleared only after CreateOrRefreshViewsetPreview has rebuilt the preview, and a missing
 * preview image always reads as dirty.
 */
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Rendering;
using static VelnoLin.Data.Dto.Extensions;
using VelnoLin.Data.FindingManagement.Contracts;
using System.Windows;
using System.Windows.Interop;

namespace VelnoLin.Business.MediaManagement.MediaBase;

/// <summary>
/// A model for Scan media.
/// </summary>
public class ScanModel : MediaBaseModel, IScanModel
{
    #region private members

    /// <summary>
    /// This flag is read only through IsPreviewDirty, which also treats a missing preview as dirty.
    /// </summary>
    private bool _previewDirty;

    #endregion

    #region constructors

    /// <inheritdoc />
    public ScanModel(
        IFenterixContainer container,
        ILocker locker,
        IOrderManager orderManagementFacade,
        IFindingDataService findingDataService,
        IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
        ILoaderSaverLocator loaderSaverLocator,
        INamespaceRepository namespaceRepository, 
        ILoggerService loggerService, IRenderService renderService)
        : base(container, locker, loggerService,
               loaderSaverLocator, orderManagementFacade,
               mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
    {
        // The flag starts set so that the first refresh builds a preview before anything has
        // invalidated it.
        _previewDirty = true;
    }

    #endregion

    #region public properties
    /// <inheritdoc/>
    public bool IsPreviewDirty
    {
        get
        {
            // A null preview overrides the flag, so it still reads dirty even if an earlier
            // refresh cleared the flag.
            if (PreviewImage == null)
                return true;

            return _previewDirty;
        }
    }
    /// <inheritdoc/>
    protected override bool CodecRequired => false;

    #endregion

    #region public methods

    /// <inheritdoc/>
    public void InvalidatePreviewImage()
    {
        _previewDirty = true;
    }
           
    /// <inheritdoc/>
    public void CreateOrRefreshViewsetPreview()
    {
        CreateOrRefreshPreviewImage();
        // The flag is cleared after the refresh rather than before it, so if
        // CreateOrRefreshPreviewImage throws, the flag stays set and the next call tries again.
        _previewDirty = false;
    }
        
    #endregion
}
