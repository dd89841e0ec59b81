/*
 * Moves outsourced media back into chunk storage: a caller resolves the source directory with
 * GetOutsourcingDirectory, checks it with CanRelocate, then calls Relocate. Relocate locks user
 * input and walks the media tree, copying each node's outsourced file and its data folder through
 * the chunk service. It then runs the migration data service on the root and broadcasts a
 * notification. The outsourcing type is decided only from the prefix of the volume string, either
 * Local or Stick, and that choice shapes every path built here. Each long step publishes progress
 * through a fresh progress sequence.
 */
using System;
using System.IO;
using System.Linq;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Business.MediaRelocation.Contracts;
using Evvovik.MediaRelocation.Resources.Properties;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace Evvovik.Business.MediaRelocation.Client
{
    public partial class MediaRelocatorModel : IMediaRelocatorModel
    {
        private readonly IChunkService _chunkService;
        private readonly INotificationClient _notificationClient;
        private readonly ILogger _logger;
        /// <summary>
        /// Called once per step, so each step publishes through its own progress sequence, which is
        /// disposed when that step ends.
        /// </summary>
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IOutsourcedMediaMigrationDataService _mediaMigrationDataService;
        private readonly IUserInputController _userInputController;

        public MediaRelocatorModel(IChunkService chunkService, Func<IOutsourcedMediaMigrationDataService> mediaMigrationDataService,
            ILoggerService loggerService, INotificationClient notificationClient, Func<IProgressSequence> progressSequenceFactory, 
            IUserInputController userInputController)
        {
            _userInputController = userInputController;
            // The factory is invoked only here, so every migration call of this instance goes
            // through the same service object.
            _mediaMigrationDataService = mediaMigrationDataService();
            _chunkService = chunkService;
            _notificationClient = notificationClient;
            _progressSequenceFactory = progressSequenceFactory;
            // The logger is obtained for the runtime type, so a derived class logs under its own
            // name.
            _logger = loggerService.GetLogger(GetType());
        }

        public OutsourcingType GetOutsourcingType(TypedMediaSummary mediaBaseModel)
        {
            // Only a non-empty volume starting with lowercase "sdx" counts as Stick; StartsWith is
            // case-sensitive, so "SDX1" falls through to Local, as does a null or empty volume.
            if (!string.IsNullOrEmpty(mediaBaseModel.GetOutsourcingInfo().OutsourcingVolume) &&
                mediaBaseModel.GetOutsourcingInfo().OutsourcingVolume.StartsWith("sdx"))
            {
                return OutsourcingType.Stick;
            }

            return OutsourcingType.Local;
        }

        public string GetOutsourcingDirectory(IRootTreeNode<TypedMediaSummary> mediaBaseRoot)
        {
            // For Local media the stored volume string is itself the directory; for Stick media
            // the directory is read from the options manager and does not depend on the medium.
            var relocationDirectory = GetOutsourcingType(mediaBaseRoot.MediaSummary) == OutsourcingType.Local ? mediaBaseRoot.MediaSummary.GetOutsourcingInfo().OutsourcingVolume : GetXGEmigrationPath();

            if (!CheckRelocationgDirectory(relocationDirectory))
            {
                _logger.Error($"Media {mediaBaseRoot} relocation directory {relocationDirectory} is not valid.");
                // An empty string, not null, tells the caller the directory is invalid.
                return string.Empty;
            }

            return relocationDirectory;
        }

        public int GetOutsourcingVolumeNumber(IRootTreeNode<TypedMediaSummary> mediaBaseModel)
        {
            if (GetOutsourcingType(mediaBaseModel.MediaSummary) == OutsourcingType.Stick)
            {
                // Every character except digits and dots is removed, so volume "sdx3" yields 3; a
                // volume that leaves no digits, or leaves a dot as in "sdx1.2", makes int.Parse
                // throw FormatException.
                var nummber = int.Parse(System.Text.RegularExpressions.Regex.Replace(mediaBaseModel.MediaSummary.GetOutsourcingInfo().OutsourcingVolume, "[^.0-9]", ""));
                _logger.Info($"Outsourcing volume number of media {mediaBaseModel} : {nummber}");
                return nummber;
            }

            // -1 marks Local media, which carry no volume number.
            return -1;
        }

        public bool CanRelocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot, string relocationDirectory)
        {
            // Any exception raised during the checks, including one from the progress sequence,
            // ends in false instead of propagating.
            try
            {
                if (!CheckRelocationgDirectory(relocationDirectory))
                {
                    _logger.Error($"Media {mediaBaseRoot} relocation directory {relocationDirectory} is not valid.");
                    return false;
                }

                using (var progressStart = _progressSequenceFactory())
                {
                    // For Local media this is the timestamped subfolder under the given directory;
                    // for Stick media it is the directory itself.
                    var relocationDirectoryTest = BuildOutsourcingDirectory(mediaBaseRoot.MediaSummary, relocationDirectory);

                    progressStart.PublishStart(Resources.RelocationProgressMessage, string.Format(Resources.CheckOutsourcingFileAccessMessage, relocationDirectoryTest), 0);

                    if (!Directory.Exists(relocationDirectoryTest))
                    {
                        _logger.Info($"Relocation directory {relocationDirectoryTest} of media {mediaBaseRoot} does not exist.");
                        return false;
                    }

                    //// If outsourced to a local directory there is no need to test for volume identification file, as there is no file in the local directory root.
                    if (GetOutsourcingType(mediaBaseRoot.MediaSummary) == OutsourcingType.Local) return true;

                    // The identification file sits at the drive root and is named after the volume
                    // string: with directory "E:\data" and volume "sdx3" the file checked is
                    // "E:\sdx3".
                    var volumeIdFile = Path.Combine(Path.GetPathRoot(relocationDirectory), mediaBaseRoot.MediaSummary.GetOutsourcingInfo().OutsourcingVolume);

                    if (!File.Exists(volumeIdFile))
                    {
                        _logger.Info($"Volume identification file {volumeIdFile} of media {mediaBaseRoot} does not exist.");
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public void Relocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot, string relocationDirectory)
        {
            try
            {
                // Input stays locked for the whole copy, migration and notification sequence, and
                // is released when the using block ends, also on failure.
                using (_userInputController.LockWithProgress())
                {
                    if (!CheckRelocationgDirectory(relocationDirectory))
                    {
                        throw new Exception($"Media {mediaBaseRoot} relocation directory {relocationDirectory} is not valid.");
                    }

                    // Migration runs only after every file of the tree was copied without error,
                    // and a failure in either step skips the notification.
                    RelocateMedia(mediaBaseRoot, relocationDirectory);
                    Migrate(mediaBaseRoot);

                    _notificationClient.Inform(new MediaInsourcedNotification(mediaBaseRoot.MediaSummary.Guid));

                    _logger.Info($"Complete media tree sucessfully relocated. Media root: '{mediaBaseRoot}'.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Relocation media '{mediaBaseRoot}' failed.", ex);
                // Any failure, including one already wrapped by RelocateMedia, is logged and
                // rethrown wrapped again with the root's summary.
                throw new FenterixMediaRelocationException(mediaBaseRoot.MediaSummary, ex);
            }
        }

        private void RelocateMedia(ITreeNode<TypedMediaSummary> mediaBaseModel, string relocationDirectory)
        {
            // Post-order walk: all children are relocated before their parent, and the first
            // failing node aborts the rest of the tree, its exception passing up through every
            // ancestor, each of which logs and wraps it again.
            foreach (var childMediaSummary in mediaBaseModel.Children)
            {
                RelocateMedia(childMediaSummary, relocationDirectory);
            }

            var relocationFilePath = BuildRelocationFilePath(mediaBaseModel.MediaSummary, relocationDirectory);
            try
            {
                // Nodes that are not outsourced or have no outsourced file name are not copied,
                // but are still logged as relocated.
                if (mediaBaseModel.MediaSummary.IsOutsourced && !string.IsNullOrEmpty(mediaBaseModel.MediaSummary.GetOutsourcingInfo().OutsourcedFile))
                {
                    if (!File.Exists(relocationFilePath))
                    {
                        _logger.Error($"File '{relocationFilePath}' not found.");
                        throw new FileNotFoundException(relocationFilePath);
                    }

                    using (var progressStart = _progressSequenceFactory())
                    {
                        progressStart.PublishStart(Resources.RelocationProgressMessage, string.Format(Resources.RelocatingFileMessage, relocationFilePath), 0);
                        var fileStream = File.OpenRead(relocationFilePath);
                        // The file contents are stored under the medium's original MediaFilePath.
                        _chunkService.SaveChunk(new StorageInfo(mediaBaseModel.MediaSummary.GetOutsourcingInfo().MediaFilePath, fileStream));
                    }

                    // A data folder sits beside the file, named like it without extension: for
                    // "D:\out\img01.dat" it is "D:\out\img01", copied to a same-named folder next
                    // to MediaFilePath.
                    var relocationFileDataDirectory = Path.Combine(Path.GetDirectoryName(relocationFilePath), Path.GetFileNameWithoutExtension(relocationFilePath));
                    if (Directory.Exists(relocationFileDataDirectory))
                    {
                        using (var progressStart = _progressSequenceFactory())
                        {
                            progressStart.PublishStart(Resources.RelocationProgressMessage, string.Format(Resources.RelocatingDirectoryMessage, relocationFileDataDirectory), 0);
                            _chunkService.CopyDirectory(relocationFileDataDirectory, Path.Combine(Path.GetDirectoryName(mediaBaseModel.MediaSummary.GetOutsourcingInfo().MediaFilePath),
                                Path.GetFileNameWithoutExtension(relocationFilePath)));
                        }
                    }
                }
                _logger.Info($"Media '{mediaBaseModel}' was successfully relocated from '{relocationFilePath}'.");
            }
            catch (Exception ex)
            {
                _logger.Error($"Relocation media '{mediaBaseModel}' from '{relocationFilePath}' failed.", ex);
                throw new FenterixMediaRelocationException(mediaBaseModel.MediaSummary, ex);
            }
        }

        private string BuildOutsourcingDirectoryName(TypedMediaSummary mediaBaseModel)
        {
            // A fixed prefix plus OutsourcedDate in yyyy-MM-dd--HHmmss form, so the folder looked
            // up depends on that timestamp down to the second.
            return $"SIDEXIS_DATA_{mediaBaseModel.GetOutsourcingInfo().OutsourcedDate:yyyy-MM-dd--HHmmss}";
        }

        private string BuildOutsourcingDirectory(TypedMediaSummary mediaBaseModel, string relocationDirectory)
        {
            // Only Local media get the timestamped subfolder; Stick media keep their files
            // directly in the given directory.
            return GetOutsourcingType(mediaBaseModel) == OutsourcingType.Local ? Path.Combine(relocationDirectory, BuildOutsourcingDirectoryName(mediaBaseModel)) : relocationDirectory;
        }

        private string BuildRelocationFilePath(TypedMediaSummary mediaBaseModel, string relocationDirectory)
        {
            // A null outsourced file name leaves the path equal to the outsourcing directory.
            return Path.Combine(BuildOutsourcingDirectory(mediaBaseModel, relocationDirectory), mediaBaseModel.GetOutsourcingInfo().OutsourcedFile ?? string.Empty);
        }

        private void Migrate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot)
        {
            using (var progressStart = _progressSequenceFactory())
            {
                progressStart.PublishStart(Resources.MigrationProgressMessage, string.Format(Resources.MigrationProgressLongMessage), 0);
                // Only the root's Guid is passed, once per relocation.
                _mediaMigrationDataService.Migrate(mediaBaseRoot.MediaSummary.Guid);
            }

        }

        private string GetXGEmigrationPath()
        {
            // Creates a COM options manager from its ProgID and reads the migration path option,
            // passing an empty string as the default value.
            var xgOptionsManager = (NetNGOptMan.IOptionsManager)Activator.CreateInstance(Type.GetTypeFromProgID("SIDEXISNG.OptionsManager"));
            return xgOptionsManager.GetOption("sifiledb.ini/Emigration/ImmigrationPath", string.Empty);
        }
    }
}
