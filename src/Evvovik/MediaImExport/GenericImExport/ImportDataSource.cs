/*
 * Gives read access to one generic import package: an XML description of media models, extension
 * media, findings, users and descriptors, plus binary contents held in a BufferImport. The
 * constructor deserializes the XML and rejects it when the model or descriptor list is missing, so
 * later lookups can rely on those two lists. Lookups by guid, parent or root return the described
 * records. The CreateInfo overloads turn records into import infos, adding the matching bytes from
 * the buffer and the matching user or descriptor record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.MediaImExport.GenericImExport
{
    public class ImportDataSource
    {
        private readonly GenericImExportData _genericImExportData;
        private readonly BufferImport _bufferImport;

        /// <summary>
        /// Invalid XML and a package without model or descriptor lists both end in
        /// FenterixInvalidDataException; the buffer is built only after the XML has passed these
        /// checks.
        /// </summary>
        internal ImportDataSource(GenericImExportDto dto)
        {
            _genericImExportData = Deserialize(dto.MedicalDataXml);
            if (_genericImExportData == null || _genericImExportData.MediaBaseModels == null || _genericImExportData.MediaDescriptors == null)
            {
                throw new FenterixInvalidDataException("The given data cannot be serialized");
            }

            _bufferImport = new BufferImport(dto.FileContents);
        }

        private static GenericImExportData Deserialize(string value)
        {
            GenericImExportData imExportData;

            using (StringReader reader = new StringReader(value))
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(GenericImExportData));

                    imExportData = (GenericImExportData)ser.Deserialize(reader);
                }
                catch (Exception e)
                {
                    throw new FenterixInvalidDataException("The given data cannot be serialized", e);
                }
            }

            return imExportData;
        }

        public MediaBaseModelImExport TryGetMbmImExport(Guid guid)
        {
            // SingleOrDefault gives null for an unknown guid but throws if two models share the
            // guid.
            return _genericImExportData.MediaBaseModels.SingleOrDefault(it => it.Guid == guid);
        }

        public IEnumerable<MediaBaseModelImExport> TryGetMbmPyParent(Guid parentGuid)
        {
            // Models without a parent never match, and the result is evaluated lazily on each
            // enumeration.
            return _genericImExportData.MediaBaseModels.Where(it => it.Parent.HasValue && it.Parent.Value == parentGuid);
        }

        public IEnumerable<MediaBaseModelImExport> TryGetMbmByRoot(Guid rootGuid)
        {
            return _genericImExportData.MediaBaseModels.Where(it => it.Root == rootGuid);
        }

        public IReadOnlyCollection<ExtensionMediaImportInfo> GetExtensionMediaInfosForParent(Guid parentGuid)
        {
            return _genericImExportData.ExtensionMediaBaseModels
                .Where(it => it.Parent.HasValue && it.Parent.Value == parentGuid)
                .Select(CreateInfo)
                .ToList();
        }

        private ExtensionMediaImportInfo CreateInfo(ExtensionMediaBaseModelImExport mediaImExport)
        {
            // File and preview bytes are looked up in the buffer by the paths recorded in the XML;
            // DescriptorInfo is null whenever GetDescriptorImportInfo refuses the descriptor.
            return new ExtensionMediaImportInfo
            {
                Guid = mediaImExport.Guid,
                Parent = mediaImExport.Parent,
                DescriptorLogicalName = mediaImExport.DescriptorLogicalName,
                DescriptorInfo = GetDescriptorImportInfo(mediaImExport.DescriptorLogicalName),
                Name = mediaImExport.Name,
                CreationTimeStamp = mediaImExport.CreationTimeStamp,
                OriginalFilePath = mediaImExport.FilePath,
                OriginalPreviewFilePath = mediaImExport.PreviewFilePath,
                FileContent = _bufferImport.GetMediaForExtensionMedia(mediaImExport.FilePath),
                PreviewFileContent = _bufferImport.GetPreviewForExtensionMedia(mediaImExport.PreviewFilePath),
                FileType = mediaImExport.FileType
            };
        }

        public IReadOnlyCollection<FindingImportInfo> GetFindingImportInfos(Guid mediaBaseModelGuid)
        {
            return _genericImExportData.Findings
                .Where(it => it.AssociatedMedia == mediaBaseModelGuid)
                .Select(CreateInfo)
                .ToList();
        }

        private FindingImportInfo CreateInfo(FindingImExport findingDto)
        {
            // Single throws if the responsible doctor is missing from the user list or appears
            // there more than once, so one such finding makes GetFindingImportInfos fail as a
            // whole.
            var user = _genericImExportData.Users.Single(it => it.Guid == findingDto.ResponsibleDoctor);

            return new FindingImportInfo
            {
                AssociatedMedia = findingDto.AssociatedMedia,
                Description = findingDto.Description,
                CreationTimeStamp = findingDto.CreationTimeStamp,
                AnatomicRegions = findingDto.AnatomicRegions,
                ResponsibleDoctor = new VelnoLin.Business.UserManagement.Contracts.UserImportInfo
                {
                    Degree = user.Degree,
                    FirstName = user.FirstName,
                    LastName = user.LastName
                }
            };
        }

        public MediaDescriptorImportInfo? GetDescriptorImportInfo(string descriptorLogicalName)
        {
            var descriptor = _genericImExportData.MediaDescriptors.SingleOrDefault(it => it.LogicalName == descriptorLogicalName);
            var descriptorIcon = _bufferImport.GetDescriptorIcon(descriptorLogicalName);
            // A descriptor is usable only if its icon is in the buffer and it has at least one
            // localization; lacking either, or an unknown name, gives null, and a duplicated
            // logical name throws.
            if (descriptorIcon == null || descriptor == null || descriptor.DescriptorLocalizations.Any() == false)
            {
                return null;
            }

            var localizations = descriptor.DescriptorLocalizations.Select(it =>
                new MediaDescriptorLocalizationImportInfo
                {
                    CultureCode = it.CultureCode,
                    ShortName = it.ShortName,
                    VerboseName = it.VerboseName
                });

            return new MediaDescriptorImportInfo
            {
                LogicalName = descriptor.LogicalName,
                Category = descriptor.Category,
                Classification = descriptor.Classification,
                DefaultAnatomicRegions = descriptor.DefaultAnatomicRegions,
                IsDisplayable = descriptor.IsDisplayable,
                IsXRay = descriptor.IsXRay,
                ClassicTakeType = descriptor.ClassicTakeType,
                DescriptorLocalizations = localizations.ToArray(),
                Icon = descriptorIcon
            };
        }

        /// <summary>
        /// Passes straight through to the buffer; no XML record is consulted.
        /// </summary>
        public Dictionary<string, byte[]> GetChunksForGuid(Guid targetGuid)
        {
            return _bufferImport.GetChunksForGuid(targetGuid);
        }
    }
}
