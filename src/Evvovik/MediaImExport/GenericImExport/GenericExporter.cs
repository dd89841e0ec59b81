/*
 * Builds the data for a generic export of one patient's media. The root models are expanded to all
 * their descendants. From these the code collects the distinct descriptors, the extension media,
 * the findings and the findings' responsible doctors, and maps them to DTOs. That DTO graph is
 * serialized to XML. The binary parts (descriptor icons, metadata chunks, extension media files
 * and preview files) are loaded into one dictionary whose keys carry a type prefix. A single
 * progress sequence covers the binary loading, and its counter is shared across all parts through
 * KeyValueAggregator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace Evvovik.MediaImExport.GenericImExport
{
    public partial class GenericExporter : IGenericExporter
    {
        /// <summary>
        /// Each export call creates its own sequence from this factory and disposes it before
        /// returning.
        /// </summary>
        private readonly Func<IProgressSequence> _progessSequenceFactory;
        private readonly IExternalMetadataRepository _externalMetadataRepository;
        private readonly IChunkService _chunkService;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IFindingManager _findingManager;
        private readonly IUserManager _userManager;

        public GenericExporter(Func<IProgressSequence> progessSequenceFactory,
                               IExternalMetadataRepository externalMetadataRepository,
                               IChunkService chunkService,
                               IMediaBaseDescriptorManager mediaBaseDescriptorManager,
                               IFindingManager findingManager,
                               IUserManager userManager)
        {
            _progessSequenceFactory = progessSequenceFactory;
            _externalMetadataRepository = externalMetadataRepository;
            _chunkService = chunkService;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _findingManager = findingManager;
            _userManager = userManager;
        }

        public GenericImExportDto CollectGenericImExportData(IMediaBaseModelRoot[] rootMediaBaseModels)
        {
            // ensure that only one patient can do this
            if (rootMediaBaseModels.Select(it => it.Patient).GroupBy(it => it.Guid).ToArray().Length > 1)
                throw new ArgumentException("Only media of a single patient allowed");

            // Order matters here: descriptors, extension models and findings all derive from the
            // expanded model list, and users derive from the findings.
            var mediaBaseModels = CollectMediaBaseModels(rootMediaBaseModels);
            var descriptorModels = CollectDescriptors(mediaBaseModels);
            var extensionModels = CollectExtensionMediaModels(mediaBaseModels);
            var findingModels = CollectRelevantFindings(mediaBaseModels);
            var userModels = CollectRelevantUsers(findingModels);

            var genxData = new GenericImExportData
            {
                MediaBaseModels = mediaBaseModels.Select(ExportMappings.ToGenx).ToList(),
                MediaDescriptors = descriptorModels.Select(ExportMappings.ToGenx).ToList(),
                ExtensionMediaBaseModels = extensionModels.Select(ExportMappings.ToGenx).ToList(),
                Findings = findingModels.Select(ExportMappings.ToGenx).ToList(),
                Users = userModels.Select(ExportMappings.ToGenx).ToList(),
            };
            // Metadata chunks are looked up for every collected media Guid and then filtered with
            // IsRelevantPath.
            var mediaGuids = mediaBaseModels.Select(it => it.Guid).ToArray();
            var paths = _externalMetadataRepository.FindAllPathsForTargets(mediaGuids)
                                                   .Where(IsRelevantPath).ToList();

            using (var sequence = _progessSequenceFactory())
            {
                sequence.PublishStart(BasicResources.ProgressGenericExportBinary, 0,
                    0, descriptorModels.Count + paths.Count + 1);

                // Serialization and binary loading both run inside the using, so the sequence is
                // disposed whether they finish or throw.
                string genx = Serialize(genxData);
                var fileList = BuildFileContents(descriptorModels, paths, extensionModels, sequence);
                return new GenericImExportDto(genx, fileList);
            }
        }

        private static IReadOnlyCollection<IMediaBaseModel> CollectMediaBaseModels(
            IEnumerable<IMediaBaseModelRoot> rootMediaBaseModels)
        {
            // Overlapping roots can yield the same model twice, and Distinct keeps one entry using
            // the models' default equality.
            var mediaBaseModels =
                rootMediaBaseModels.SelectMany(it => it.GetSelfAndAllChildrenModels()).Distinct().ToList();
            return mediaBaseModels;
        }

        private static IReadOnlyCollection<IMediaBaseDescriptorModel> CollectDescriptors(
            IEnumerable<IMediaBaseModel> mediaBaseModels)
        {
            // Distinct uses default equality, so three media sharing one descriptor produce one
            // descriptor entry and later one icon.
            return mediaBaseModels.Select(it => it.MediaDescriptor).Distinct().ToList();
        }

        private static IReadOnlyCollection<IExtensionMediaModel> CollectExtensionMediaModels(
            IEnumerable<IMediaBaseModel> mediaBaseModels)
        {
            return mediaBaseModels.OfType<IExtensionMediaModel>().ToList();
        }

        private IReadOnlyCollection<IUserModel> CollectRelevantUsers(IEnumerable<IFindingModel> findingModels)
        {
            // Findings without a responsible doctor add no Guid, and duplicates collapse, so the
            // doctor of five findings is looked up once.
            var userGuids =
                findingModels.Select(it => it.ResponsibleDoctor)
                             .Where(it => it != null)
                             .Select(it => it.Guid).Distinct().ToList();

            // Users are taken from the full user list, so a doctor Guid with no matching user is
            // dropped without error.
            var allUsers = _userManager.GetAllUsers().Where(it => userGuids.Contains(it.Guid));

            return allUsers.ToList();
        }

        /// <summary>
        /// Writes UTF-8 without a byte order mark, so the decoded string does not start with one;
        /// any serializer failure is wrapped in FenterixInvalidDataException.
        /// </summary>
        private static string Serialize(GenericImExportData genxData)
        {
            var nameSpace = new XmlSerializerNamespaces();
            // The empty prefix mapping stops XmlSerializer from emitting its default xsi and xsd
            // declarations. The second entry binds the schema-instance namespace to the prefix
            // "instance".
            nameSpace.Add(string.Empty, string.Empty);
            nameSpace.Add("instance", "http://www.w3.org/2001/XMLSchema-instance");
            var memStream = new MemoryStream();
            var encoding = new UTF8Encoding(false);
            using (var writer = XmlWriter.Create(memStream, new XmlWriterSettings {Encoding = encoding}))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof (GenericImExportData));
                    serializer.Serialize(writer, genxData, nameSpace);
                }
                catch (Exception ex)
                {
                    throw new FenterixInvalidDataException("The given data cannot be serialized", ex);
                }
            }
            // Read after the writer is disposed, so all buffered output has been flushed into the
            // stream.
            return encoding.GetString(memStream.ToArray());
        }

        /// <summary>
        /// Skips metadata paths containing any skip token, unless the path names EvvovikTiffRawInfo
        /// or AcquisitionInfoS4, which are always kept. Example: a path with
        /// "Evvovik.Business.Codecs" and "AcquisitionInfoS4" is kept.
        /// </summary>
        private static bool IsRelevantPath(string path)
        {
            var skipTokens = new[]
            {
                "ExternalLegacyMetadata",
                "FENTERIX.Internal.MediaSessionPersistence",
                "Evvovik.Business.Codecs"
            };
            // A path with none of the skip tokens is kept, while one containing only
            // "ExternalLegacyMetadata" is dropped.
            return !skipTokens.Any(path.Contains) || path.Contains("EvvovikTiffRawInfo") ||
                   path.Contains("AcquisitionInfoS4");
        }

        private Dictionary<string, byte[]> BuildFileContents(
            IEnumerable<IMediaBaseDescriptorModel> descriptors, IEnumerable<string> paths,
            IEnumerable<IExtensionMediaModel> extensionMediaModels, IProgressSequence progress)
        {
            // All four AddEntries calls share this aggregator, so progress numbers continue across
            // them: two icons and then three chunks publish 1 to 5.
            var agg = new KeyValueAggregator(progress);
            // Icons are keyed as "DESCRIPTOR_ICON_" plus the logical name, and a descriptor whose
            // TryGetIconData returns null gets no entry.
            agg.AddEntries("DESCRIPTOR_ICON_", descriptors, descriptor => descriptor.LogicalName,
                descriptor => _mediaBaseDescriptorManager.TryGetIconData(descriptor, false));
            agg.AddEntries("CHUNK_", paths, path => path,
                path => _chunkService.LoadStreamAndConvertToArray(path));
            // Models not implementing IMediaBaseModelInternal are left out of the file entries
            // here rather than throwing.
            var extensionMBMs = extensionMediaModels.OfType<IMediaBaseModelInternal>().ToList();
            // File paths serve as keys, so two extension models sharing one FilePath make
            // Dictionary.Add throw ArgumentException.
            agg.AddEntries("EXTENSION_MEDIA_",
                GetNonNullDtoParts(extensionMBMs, it => it.MediaBase.FilePath), path => path,
                path => _chunkService.LoadStreamAndConvertToArray(path));
            agg.AddEntries(
                "EXTENSION_PREVIEW_",
                GetNonNullDtoParts(extensionMBMs, it => it.MediaBase.PreviewFilePath), path => path,
                path => _chunkService.LoadStreamAndConvertToArray(path));
            return agg.ExportFiles;
        }

        private static IEnumerable<string> GetNonNullDtoParts(IEnumerable<IMediaBaseModelInternal> extensionMBMs,
                                                              Func<IMediaBaseModelInternal, string> selector)
        {
            // Null paths are removed before loading, so models without a file or preview add
            // neither an entry nor a progress step.
            return extensionMBMs.Select(selector).Where(it => it != null);
        }
    }

    /// <summary>
    /// Collects named byte arrays into ExportFiles and publishes a running item count to the
    /// progress sequence it was given.
    /// </summary>
    internal class KeyValueAggregator
    {
        private readonly IProgressSequence _progress;
        /// <summary>
        /// Counts the items processed across every AddEntries call, including those whose data is
        /// null.
        /// </summary>
        private int _progressCounter;

        public KeyValueAggregator(IProgressSequence progress)
        {
            _progress = progress;
            _progressCounter = 0;
            ExportFiles = new Dictionary<string, byte[]>();
        }

        public Dictionary<string, byte[]> ExportFiles { get; }

        public void AddEntries<T>(string prefix, IEnumerable<T> all, Func<T, string> name, Func<T, byte[]> processor)
        {
            foreach (var item in all)
            {
                var data = processor(item);
                // A null result is skipped but still counted, and a key that is already present
                // makes Add throw ArgumentException.
                if (data != null)
                    ExportFiles.Add(prefix + name(item), data);
                _progressCounter++;
                _progress.PublishProgress(_progressCounter);
            }
        }
    }
}
