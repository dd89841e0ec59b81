/*
 * Writes imported data (storage chunks, orders, findings, extension media and media descriptors)
 * into the running system. Each unit of work runs inside ExecuteAndShieldSemanticExceptions, so a
 * failure is logged as a warning and the import moves on, while TimeoutException and
 * CommunicationException still reach the caller. Orders, findings and extension media are attached
 * to media base models looked up by their old GUID, so the caller must build that map first.
 * Extension media import resolves descriptors once up front and skips items whose parent or
 * descriptor is not found. It then saves each remaining item twice: once to get the created
 * record, and again after the file paths derived from that record are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Business.Import
{
    public class SafeModelImporters : ISafeModelImporters
    {
        private readonly ILogger _logger;
        private readonly IFindingManager _findingManager;
        /// <summary>
        /// Builds order and finding models and resolves descriptors for the import methods below.
        /// </summary>
        private readonly ModelImportFactories _factories;
        /// <summary>
        /// Target store for raw chunk bytes, extension media files and previews; also supplies the
        /// virtual path that media file paths are built from.
        /// </summary>
        private readonly IChunkService _chunkService;
        private readonly IMediaBaseDataService _mediaBaseDataService;

        public SafeModelImporters(ILoggerService loggerService, IFindingManager findingManager, IChunkService chunkService, IMediaBaseDataService mediaBaseDataService, ModelImportFactories factories)
        {
            _logger = loggerService.GetLogger(GetType());
            _findingManager = findingManager;
            _chunkService = chunkService;
            _factories = factories;
            _mediaBaseDataService = mediaBaseDataService;
        }

        /// <summary>
        /// Each entry maps a storage path to its bytes. Each chunk is saved in its own shielded
        /// call, so one failed save only logs a warning and the remaining chunks are still
        /// imported.
        /// </summary>
        public void ImportChunksSafe(IDictionary<string, byte[]> relevantChunks, IDictionary<Guid, Guid> guidReplacementMap)
        {
            foreach (var chunk in relevantChunks)
            {
                // The path is computed outside the shielded block so the warning can name it; an
                // exception thrown here is not shielded.
                var effectivePath = GettEffectiveChunkPath(chunk.Key, guidReplacementMap);
                ExecuteAndShieldSemanticExceptions(() =>
                {
                    using (var memoryStream = new MemoryStream(chunk.Value))
                        _chunkService.SaveChunk(new StorageInfo(effectivePath, memoryStream));
                },
                    ex => _logger.Warn($"Failed to import chunk {effectivePath}", ex));
            }
        }

        /// <summary>
        /// Only the first map entry whose old GUID text (default hyphenated format) occurs in the
        /// path is applied. It replaces every full occurrence, then every occurrence of the old
        /// GUID's first four characters with the new GUID's first four. Example: old ab12cd34-…,
        /// new ff00ee11-…, path "ab12/ab12cd34-….bin" becomes "ff00/ff00ee11-….bin". A null or
        /// empty map leaves the path unchanged.
        /// </summary>
        private static string GettEffectiveChunkPath(string currentPath, IDictionary<Guid, Guid> guidMap)
        {
            if (guidMap == null) return currentPath;
            foreach (var replacement in guidMap)
            {
                var oldKey = replacement.Key.ToString();
                var newKey = replacement.Value.ToString();
                if (currentPath.Contains(oldKey)) return currentPath.Replace(oldKey, newKey).Replace(oldKey.Substring(0, 4), newKey.Substring(0, 4));
            }
            return currentPath;
        }

        /// <summary>
        /// Each order is bound to the model found under its AssociatedMedia GUID and then set on
        /// that model. A missing key or a model that is not an INewMediaBaseModel throws inside the
        /// shield, so only that order is skipped.
        /// </summary>
        public void ImportOrdersSafe(IEnumerable<OrderImportInfo> orderImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            foreach (var currentOrder in orderImportInfos)
            {
                ExecuteAndShieldSemanticExceptions(() =>
                {
                    var orderModel = _factories.CreateOrderModel(currentOrder, mbmsByOldGuid[currentOrder.AssociatedMedia]);
                    ((INewMediaBaseModel)mbmsByOldGuid[currentOrder.AssociatedMedia]).SetOrder(orderModel);
                },
                    ex => _logger.Warn($"Failed to import order {currentOrder}", ex));
            }
        }

        /// <summary>
        /// Unlike orders, all findings share one shielded block, so a single failed lookup or a
        /// failing SaveFindings drops the whole batch.
        /// </summary>
        public void ImportFindingsSafe(IEnumerable<FindingImportInfo> findingImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            ExecuteAndShieldSemanticExceptions(() =>
            {
                // ToList runs the lazy Select inside the shield, so lookup and factory failures
                // are caught here and not later.
                var findingModels = findingImportInfos.Select(it => _factories.CreateFindingModel(it, mbmsByOldGuid[it.AssociatedMedia])).ToList();

                _findingManager.SaveFindings(findingModels);
            },
                ex => _logger.Warn($"Failed to import findings {findingImportInfos}", ex));
        }

        public void ImportExtensionMediaSafe(IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // DescriptorInfo is nullable; only present values are collected, and Distinct removes
            // equal duplicates before any descriptor is created.
            var descriptorInfos = extensionMedia.Where(it => it.DescriptorInfo != null).Select(it => it.DescriptorInfo.Value).Distinct().ToList();
            // Descriptors that fail to resolve are absent from the result, which the descriptor
            // check in the loop relies on.
            var mediaDescriptors = EnsureDescriptorsOrFilterSafe(descriptorInfos);

            var sharedNow = DateTime.Now; //all extensions record this time as insertion time

            foreach (var currentExtensionInfo in extensionMedia)
            {
                var parent = TryGetParent(mbmsByOldGuid, currentExtensionInfo); //optional!
                if (parent == null)
                {
                    _logger.Warn($"Failed to import extension media GUID {currentExtensionInfo.Guid}. Could not find parent!");
                    continue;
                }

                // Matched against the LogicalName keys of the dictionary built above.
                if (!mediaDescriptors.ContainsKey(currentExtensionInfo.DescriptorLogicalName))
                {
                    _logger.Warn($"Failed to import extension media GUID {currentExtensionInfo.Guid}. Descriptor '{currentExtensionInfo.DescriptorLogicalName}' missing!");
                    continue;
                }

                ImportSingleExtensionMediaSafe(currentExtensionInfo, mediaDescriptors[currentExtensionInfo.DescriptorLogicalName], parent, sharedNow);
            }
        }

        /// <summary>
        /// Each descriptor is resolved in its own shield. A second descriptor with the same
        /// LogicalName makes Dictionary.Add throw, which is caught and logged, so the first one
        /// wins.
        /// </summary>
        public Dictionary<string, IMediaBaseDescriptorModel> EnsureDescriptorsOrFilterSafe(IEnumerable<MediaDescriptorImportInfo> extensionDescriptors)
        {
            var importDescriptorsForExtensionMedia = new Dictionary<string, IMediaBaseDescriptorModel>();
            foreach (var descriptor in extensionDescriptors)
                ExecuteAndShieldSemanticExceptions(() =>
                {
                    var descriptorModel = _factories.GetOrCreateDesciptor(descriptor);
                    importDescriptorsForExtensionMedia.Add(descriptor.LogicalName, descriptorModel);
                },
                    ex =>
                    {
                        var message = $"Failed to insert or read descriptor {descriptor.LogicalName}";
                        _logger.Warn(message, ex);
                    });

            return importDescriptorsForExtensionMedia;
        }

        /// <summary>
        /// Returns null both when the item has no parent GUID and when that GUID is not in the map.
        /// </summary>
        private static IMediaBaseModel TryGetParent(IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, ExtensionMediaImportInfo extensionMediaInfo)
        {
            if (!extensionMediaInfo.Parent.HasValue) return null;
            var parentGuid = extensionMediaInfo.Parent.Value;
            return mbmsByOldGuid.ContainsKey(parentGuid) ? mbmsByOldGuid[parentGuid] : null;
        }

        /// <summary>
        /// The DTO is built outside the shield. A failure reading parentNode.RootNode or casting
        /// the descriptor therefore propagates out of ImportExtensionMediaSafe and ends its loop.
        /// </summary>
        public void ImportSingleExtensionMediaSafe(ExtensionMediaImportInfo extensionMediaInfo, IMediaBaseDescriptorModel mediaBaseDescriptorModel,
            IMediaBaseModel parentNode, DateTime sharedNow)
        {
            var mediaDto = new VelnoLin.Data.Dto.MediaBaseDto
            {
                Guid = extensionMediaInfo.Guid,
                RootNode = parentNode.RootNode.Guid,
                Parent = parentNode.Guid,
                PatientKey = parentNode.RootNode.Patient.Key,
                Descriptor = ((IMediaBaseDescriptorModelInternal)mediaBaseDescriptorModel).MediaBaseDescriptor,
                Name = extensionMediaInfo.Name,
                CreationTimeStamp = extensionMediaInfo.CreationTimeStamp,
                InsertionTimeStamp = sharedNow,
                LatestUseDateTime = sharedNow,
                FileType = extensionMediaInfo.FileType
            };

            ExecuteAndShieldSemanticExceptions(() =>
            {
                // The first save returns the created record; GetVirtualPath needs that record to
                // derive storage paths, and the second save at the end stores those paths.
                var createdDto = _mediaBaseDataService.Save(mediaDto);
                createdDto.FilePath = GetFixedMediaPath(createdDto, extensionMediaInfo.OriginalFilePath);
                using (var memory = new MemoryStream(extensionMediaInfo.FileContent))
                    _chunkService.SaveChunk(new StorageInfo(createdDto.FilePath, memory));

                if (!string.IsNullOrEmpty(extensionMediaInfo.OriginalPreviewFilePath))
                {
                    createdDto.PreviewFilePath = GetFixedMediaPath(createdDto, extensionMediaInfo.OriginalPreviewFilePath);
                    // When preview and main file map to the same path (same extension, any case),
                    // the preview gets ".preview" before its extension. Example: virtual path
                    // "m/42", main "a.png", preview "b.PNG" gives "m/42.preview.PNG".
                    if (string.Equals(createdDto.PreviewFilePath, createdDto.FilePath, StringComparison.OrdinalIgnoreCase))
                        createdDto.PreviewFilePath = _chunkService.GetVirtualPath(createdDto) + ".preview" + Path.GetExtension(extensionMediaInfo.OriginalPreviewFilePath);
                    _chunkService.Save(createdDto.PreviewFilePath, extensionMediaInfo.PreviewFileContent);
                }
                _mediaBaseDataService.Save(createdDto);
            },
            ex => _logger.Warn($"Failed to import extension media GUID/LogicalName {extensionMediaInfo.Guid}/{mediaDto.Descriptor.LogicalName}", ex));
        }

        /// <summary>
        /// The stored path is the record's virtual path plus the original file's extension.
        /// Example: "m/42" and "C:\in\x.jpg" give "m/42.jpg".
        /// </summary>
        private string GetFixedMediaPath(VelnoLin.Data.Dto.MediaBaseDto mediaDto, string oldPath)
        {
            var fileExtension = Path.GetExtension(oldPath);
            return _chunkService.GetVirtualPath(mediaDto) + fileExtension;
        }

        /// <summary>
        /// The two communication exception types are rethrown with their stack intact; any other
        /// exception goes to the callback. The callback itself runs unshielded.
        /// </summary>
        private static void ExecuteAndShieldSemanticExceptions(Action toExecute, Action<Exception> onNonWcfException)
        {
            try
            {
                toExecute();
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (Exception e)
            {
                onNonWcfException(e); //atomic operations so that a later order of imports does not fail ALL because ONE failed
            }
        }
    }
}
