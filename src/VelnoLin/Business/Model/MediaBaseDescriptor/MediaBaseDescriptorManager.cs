using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using System.Collections.Generic;
using System.IO;

namespace VelnoLin.Business.Model.MediaBaseDescriptor
{
    /// <summary>
    /// The media descriptors (the kinds of media, such as a modality) over the media base descriptor data service: models
    /// of stored descriptors found by logical name, new descriptors, and their icons, which lie as chunks at the
    /// descriptor's icon path (the big icon beside it, its name ending in "_big").
    /// </summary>
    public sealed class MediaBaseDescriptorManager : IMediaBaseDescriptorManager, IMediaBaseDescriptorFactoryInternal
    {
        private readonly IMediaBaseDescriptorDataService _mediaBaseDescriptorDataService;
        private readonly IChunkService _chunkService;
        private readonly ILoggerService _loggerService;

        public MediaBaseDescriptorManager(IMediaBaseDescriptorDataService mediaBaseDescriptorDataService, IChunkService chunkService, ILoggerService loggerService)
        {
            _mediaBaseDescriptorDataService = mediaBaseDescriptorDataService;
            _chunkService = chunkService;
            _loggerService = loggerService;
        }

        public IMediaBaseDescriptorModel GetByLogicalName(string logicalName)
            => TryGetByLogicalName(logicalName) ?? throw new FenterixElementNotFoundException($"The media descriptor '{logicalName}' is unknown.");

        public IMediaBaseDescriptorModel TryGetByLogicalName(string logicalName)
        {
            var mediaBaseDescriptor = _mediaBaseDescriptorDataService.GetByLogicalName(logicalName);
            return mediaBaseDescriptor is null ? null : CreateMediaBaseDescriptorModel(mediaBaseDescriptor);
        }

        public IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(MediaBaseDescriptorDto mediaBaseDescriptor)
            => new MediaBaseDescriptorModel(mediaBaseDescriptor, _loggerService);

        public IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(string logicalName, MediaCategory mediaCategory, MediaClassification mediaClassification,
            bool isXRay, bool isDisplayable, IList<MediaDescriptorLocalization> descriptorLocalizations, string classicTakeType, string defaultAnatomicRegion,
            bool executeRecursive)
        {
            var model = CreateMediaBaseDescriptorModel(new MediaBaseDescriptorDto
            {
                LogicalName = logicalName,
                Category = mediaCategory,
                Classification = mediaClassification,
                IsXRay = isXRay,
                IsDisplayable = isDisplayable,
                ClassicTakeType = classicTakeType,
                DefaultAnatomicRegions = defaultAnatomicRegion
            });

            foreach (var localization in descriptorLocalizations ?? new List<MediaDescriptorLocalization>())
                model.AddOrUpdateCulture(localization, executeRecursive);

            return model;
        }

        public IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(string logicalName, MediaCategory mediaCategory, MediaClassification mediaClassification,
            bool isXRay, bool isDisplayable, IList<MediaDescriptorLocalization> descriptorLocalizations, string classicTakeType, string defaultAnatomicRegion)
            => CreateMediaBaseDescriptorModel(logicalName, mediaCategory, mediaClassification, isXRay, isDisplayable, descriptorLocalizations, classicTakeType,
                defaultAnatomicRegion, false);

        public void SaveMediaBaseDescriptorModel(IMediaBaseDescriptorModel mediaBaseDescriptorModel)
        {
            var model = (IMediaBaseDescriptorModelInternal)mediaBaseDescriptorModel;
            model.MediaBaseDescriptor = _mediaBaseDescriptorDataService.Save(model.MediaBaseDescriptor);
        }

        public void UpdateIcon(string logicalName, byte[] icon)
        {
            var mediaBaseDescriptor = ((IMediaBaseDescriptorModelInternal)GetByLogicalName(logicalName)).MediaBaseDescriptor;
            if (string.IsNullOrEmpty(mediaBaseDescriptor.IconPath))
            {
                mediaBaseDescriptor.IconPath = Path.Combine("Icons", logicalName + ".png");
                _mediaBaseDescriptorDataService.Save(mediaBaseDescriptor);
            }

            _chunkService.Save(mediaBaseDescriptor.IconPath, icon);
        }

        public void UpdateIcon(string logicalName, Stream icon)
        {
            using (var memoryStream = new MemoryStream())
            {
                icon.CopyTo(memoryStream);
                UpdateIcon(logicalName, memoryStream.ToArray());
            }
        }

        public byte[] TryGetIconData(IMediaBaseDescriptorModel mediaBaseDescriptor, bool big = false)
        {
            var iconPath = ((IMediaBaseDescriptorModelInternal)mediaBaseDescriptor).MediaBaseDescriptor.IconPath;
            if (string.IsNullOrEmpty(iconPath))
                return null;

            return _chunkService.TryLoad(big ? Path.Combine(Path.GetDirectoryName(iconPath), Path.GetFileNameWithoutExtension(iconPath) + "_big" + Path.GetExtension(iconPath)) : iconPath);
        }

        public byte[] TryGetIconData(string logicalName, bool big = false)
        {
            var mediaBaseDescriptor = TryGetByLogicalName(logicalName);
            return mediaBaseDescriptor is null ? null : TryGetIconData(mediaBaseDescriptor, big);
        }

        public void Dispose()
        {
        }
    }
}
