/*
 * Connects the viewset template editor to storage and to the tools area. RegisterTemplateEditor
 * adds the editor view to the exposure tools section. LoadEditorTemplates reads the stored
 * templates whose descriptor name starts with the configured template type and turns them into
 * view models. SaveEditorTemplates converts the view models back. For each modified template it
 * saves a media base descriptor, holding the current UI culture's name and description and a
 * rendered PNG preview icon, then saves the whole template configuration and clears the modified
 * flags. GenerateTemplateId counts upward until the formatted name matches no existing descriptor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Shell.Contracts.ToolsArea;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Exposure.Client.Viewsets.Editor.Views;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ToolsArea;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets
{
    using Evvovik.Exposure.Resources.Properties;

    /// <summary>
    /// Adapter for some convenient methods used by the ViewsetEditor
    /// </summary>
    public sealed class ViewsetEditorAdapter
    {
        private readonly IToolsAreaRegistrar _toolsManager;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly IViewsetTemplateService _viewsetTemplateService;
        private readonly ISiteManager _siteManager;
        /// <summary>
        /// Factory the tools area calls to create the editor view; it is handed to ToolInfo in
        /// RegisterTemplateEditor.
        /// </summary>
        private readonly Func<EditorView> _editorViewFunc;
        private readonly IViewsetRenderer _viewsetRenderer;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IImageRepository _imageRepository;
        private readonly IImageRepoCacheController _imageRepoCacheController;

        /// <summary>
        /// Ctor
        /// </summary>
        public ViewsetEditorAdapter(
            IToolsAreaRegistrar toolsManager,
            IViewsetQueryService viewsetQueryService,
            IViewsetTemplateService viewsetTemplateService,
            ISiteManager siteManager,
            Func<EditorView> editorViewFunc,
            IViewsetRenderer viewsetRenderer,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager,
            IImageRepository imageRepository,
            IImageRepoCacheController imageRepoCacheController)
        {
            this._toolsManager = toolsManager;
            this._viewsetQueryService = viewsetQueryService;
            this._viewsetTemplateService = viewsetTemplateService;
            this._siteManager = siteManager;
            this._editorViewFunc = editorViewFunc;
            this._viewsetRenderer = viewsetRenderer;
            this._mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            this._mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            this._imageRepository = imageRepository;
            this._imageRepoCacheController = imageRepoCacheController;
        }

        /// <summary>
        /// Single throws if no view model, or more than one, carries the DTO's descriptor name, so
        /// names must be unique within the passed view models.
        /// </summary>
        private static ITemplateViewModel GetAssociatedViewModel(IEnumerable<ITemplateViewModel> templateViewModels, ViewsetTemplateDto templateDto)
        {
            return templateViewModels.Single(item => item.AssociatedMediaDescriptorName == templateDto.AssociatedMediaDescriptorName);
        }

        /// <summary>
        /// Skips templates that were not modified. Otherwise it saves the descriptor, replaces its
        /// icon with a preview rendered from the DTO, and reloads the big icon into the view model.
        /// </summary>
        private void UpdateTemplateDto(IEnumerable<ITemplateViewModel> templates, ViewsetTemplateDto templateDto)
        {
            var templateViewModel = GetAssociatedViewModel(templates, templateDto);

            if (!templateViewModel.IsViewsetModified)
            {
                return;
            }

            var descriptorModel = CreateOrUpdateMediaBaseDescriptorModel(templateViewModel);
            _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(descriptorModel);
            _mediaBaseDescriptorManager.UpdateIcon(descriptorModel.LogicalName, CreatePreviewIcon(templateDto));

            // Both cached icons are invalidated after UpdateIcon, so the read below returns the
            // new preview instead of a previously cached image.
            _imageRepoCacheController.InvalidateDescriptorIcon(descriptorModel);
            _imageRepoCacheController.InvalidateBigDescriptorIcon(descriptorModel);

            BitmapImage viewModelIcon = _imageRepository.TryGetBigDescriptorIcon(descriptorModel);
            viewModelIcon?.Freeze(); // Cache trys to freeze the icon but with a little bit delay - causes crash
            // The view model's icon becomes null when the repository returns no icon.
            templateViewModel.Icon = viewModelIcon;
        }

        private IMediaBaseDescriptorModel CreateOrUpdateMediaBaseDescriptorModel(ITemplateViewModel templateViewModel)
        {
            // The localization is keyed by CurrentUICulture, so the name and description are
            // stored for the language the editor is running in.
            var descriptorLocalization = new MediaDescriptorLocalization(
                CultureInfo.CurrentUICulture,
                templateViewModel.Name,
                templateViewModel.Description);

            var descriptorModel = _mediaBaseDescriptorManager.TryGetByLogicalName(templateViewModel.AssociatedMediaDescriptorName);
            // An unknown logical name gets a new descriptor with the Viewset category, the
            // ViewsetRadiographyProcessed classification and this one localization. A known name
            // gets the localization through AddOrUpdateCulture.
            if (descriptorModel == null)
            {
                descriptorModel = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(
                    templateViewModel.AssociatedMediaDescriptorName,
                    MediaCategory.Viewset,
                    MediaClassification.ViewsetRadiographyProcessed,
                    false,
                    true,
                    new List<MediaDescriptorLocalization> { descriptorLocalization },
                    null,
                    string.Empty);
            }
            else
            {
                descriptorModel.AddOrUpdateCulture(descriptorLocalization);
            }

            return descriptorModel;
        }

        private byte[] CreatePreviewIcon(ViewsetTemplateDto templateDto)
        {
            // Only the total size and the view boxes are copied, since those are all the renderer
            // needs for the preview layout.
            var viewsetDto = new ViewsetDto
            {
                TotalSize = templateDto.TotalSize,
                ViewBoxes = templateDto.ViewBoxes
            };

            var normScale = ViewsetDefinitions.NormedScale;

            // Renders at the fixed NormedScale, so every preview is drawn at the same scale, then
            // encodes it as PNG bytes for UpdateIcon.
            return _viewsetRenderer.Render(viewsetDto, true, false, normScale).ToPngStream().ToArray();
        }

        /// <summary>
        /// Registers the Viewset Template editor.
        /// </summary>
        public void RegisterTemplateEditor()
        {
            // Copies the site's FDI dental chart setting into the static SettingsAdapter before
            // the tool is registered, so editor views created later can read it.
            SettingsAdapter.IsDentalChartFdi = _siteManager.IsDentalChartFDI;

            // Registers under a fixed key; the close callback closes the view that _editorViewFunc
            // produced.
            _toolsManager.RegisterTool(
                new ToolInfo<EditorView>(
                    "Exposure.ViewsetTemplateEditor",
                    SystemToolsSections.ExposureToolsSectionKey,
                    Resources.ViewsetTemplateEditorTitle,
                    _editorViewFunc,
                    editorView => editorView.Close(),
                    null,
                    SettingsAdapter.OrderHintTools));
        }

        /// <summary>
        /// Loads all <see cref="ViewsetTemplateDto"/> from <see cref="_viewsetQueryService"/> and converts them into <see cref="ITemplateViewModel"/>.
        /// </summary>
        /// <returns><see cref="IEnumerable{ITemplateViewModel}"/> of all templates in database</returns>
        public IEnumerable<ITemplateViewModel> LoadEditorTemplates()
        {
            // Where and Select are deferred. Each enumeration of the result filters again and
            // calls TransformTemplate again. The ordinal prefix test is case-sensitive.
            return _viewsetQueryService
                .GetAllViewsetTemplates()
                .Where(item => item.AssociatedMediaDescriptorName.StartsWith(SettingsAdapter.TemplateType, StringComparison.Ordinal))
                .Select(item => item.TransformTemplate(_mediaDescriptorNameResolver, _mediaBaseDescriptorManager, _imageRepository));
        }

        /// <summary>
        /// Converts the <see cref="ITemplateViewModel"/> back to a <see cref="ViewsetTemplateDto"/> and persist it in the database.
        /// </summary>
        /// <param name="templates">a list of <see cref="ITemplateViewModel"/> to update</param>
        public void SaveEditorTemplates(IEnumerable<ITemplateViewModel> templates)
        {
            // Materialized once, so conversion, the lookup in UpdateTemplateDto and the flag reset
            // all work on the same view model instances.
            var templateViewModels = templates.ToList();
            var dtoList = templateViewModels
                .Select(ClientViewsetExtensions.TransformTemplateBack)
                .ToList();

            // Descriptors and icons are written for each template before the template
            // configuration itself is saved below.
            dtoList.ForEach(item =>
            {
                UpdateTemplateDto(templateViewModels, item);
            });

            _viewsetTemplateService.SaveTemplateConfiguration(dtoList);

            // Flags are cleared only after SaveTemplateConfiguration returns. If anything above
            // throws, the templates stay marked as modified.
            foreach (var templateViewModel in templateViewModels)
            {
                templateViewModel.ResetModifiedFlags();
            }
        }

        /// <summary>
        /// Scans the <see cref="ViewsetTemplateDto"/> database and returns {templateIdFormat}{id} that is not found in the database as identifier for a new entry.
        /// </summary>
        /// <returns>a unique <see cref="ViewsetTemplateDto.AssociatedMediaDescriptorName"/></returns>
        public string GenerateTemplateId(int startId)
        {
            string logicalName;
            IMediaBaseDescriptorModel descriptorModel;
			
            // A startId of zero or less starts the search at 1.
            var idCounter = (0 < startId) ? startId : 1;
            do
            {
                // Example: with startId 5, if a descriptor exists for the name formatted with 5
                // but not for 6, the loop runs twice and returns the name for 6. The counter also
                // moves past 6, but logicalName already holds the free name.
                logicalName = string.Format(
                    CultureInfo.InvariantCulture,
                    SettingsAdapter.TemplateIdFormat,
                    idCounter);

                // Uniqueness is checked only against media base descriptor logical names. The loop
                // ends at the first name for which TryGetByLogicalName returns null.
                descriptorModel = _mediaBaseDescriptorManager.TryGetByLogicalName(logicalName);
                idCounter++;
            }
            while (descriptorModel != null);

            return logicalName;
        }
    }
}
