/*
 * Writes raster images to files in a target folder: each item is rendered and encoded through
 * ExportTools and copied into a file named after the item. If a file already exists, the user
 * chooses to overwrite or skip it, and the file is also checked for read-only status and write
 * permission before it is deleted. The loop runs inside a Task that owns a progress sequence and
 * gathers failed items, which are listed in one confirm message at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace Evvovik.Business.Export
{
    public class RasterImageExportWorker : IRasterImageExportWorker
    {
        private readonly ILogger _logger;

        private readonly Func<IProgressSequence> _progressSequenceFactory;

        private readonly IConfirmMessageController _confirmMessageController;

        private readonly IImporterExporterLocator _importerExporterLocator;

        private readonly IDialogService _dialogService;

        public RasterImageExportWorker(ILoggerService loggerService, Func<IProgressSequence> progressSequenceFactory, IConfirmMessageController confirmMessageController, IImporterExporterLocator importerExporterLocator, IDialogService dialogService)
        {
            _logger = loggerService.GetLogger(GetType());
            _progressSequenceFactory = progressSequenceFactory;
            _confirmMessageController = confirmMessageController;
            _importerExporterLocator = importerExporterLocator;
            _dialogService = dialogService;
        }

        public void ExportItems(RasterImageExportPayload exportPayload)
        {
            // Falls back to the system temp folder whenever the requested directory does not
            // exist; the requested directory is never created.
            var exportDirectory = Directory.Exists(exportPayload.ExportDirectory) ? exportPayload.ExportDirectory : Path.GetTempPath();
            var rasterImageExporter = _importerExporterLocator.GetExporter(exportPayload.CodecFileFormat.SupportedFormatExtension) as IRasterImageFileExporter;

            var exportTask = new Task(() =>
            {
                using (var sequence = _progressSequenceFactory())
                {
                    // Progress runs from 0 to the item count, one step per processed item.
                    sequence.PublishStart(Resources.ExportProgressShortDescription, string.Format(Resources.ExportProgressStartDescription, exportPayload.ExportItems.Count()), 0, 0, exportPayload.ExportItems.Count());
                    var actualProgress = 0;
                    var errorFiles = new List<string>();

                    foreach (var exportItem in exportPayload.ExportItems)
                    {
                        var targetPath = Path.Combine(exportDirectory, exportItem.FileName);
                        sequence.LongDescription = string.Format(Resources.ExportProgressDescription, targetPath);

                        try
                        {
                            // Skipped files are not errors, and blocked files were already added
                            // to errorFiles by the check, so continue leaves the list as it is.
                            if (!TargetPathIsAvailable(targetPath, errorFiles))
                            {
                                continue;
                            }

                            using (var encodedStream = ExportTools.GetEncodedStream(exportPayload.Anonymize, exportPayload.CodecFileFormat, exportItem, rasterImageExporter))
                            using (var fs = new FileStream(targetPath, FileMode.Create))
                            {
                                encodedStream.CopyTo(fs);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the check, encode or write is logged and listed by
                            // file name, and the loop continues with the next item.
                            _logger.Error($"Error exporting {exportItem.FileName}", ex);
                            errorFiles.Add(exportItem.FileName);
                        }
                        sequence.PublishProgress(++actualProgress);
                    }

                    // The Any guard keeps Aggregate from throwing on an empty list; failed names
                    // appear one per line under the error text.
                    if (errorFiles.Any())
                    {
                        var message = $"{Resources.ExportItemErrorText}\n{errorFiles.Aggregate((l, r) => l + "\n" + r)}";
                        _confirmMessageController.Show(new ConfirmMessage(message));
                    }
                }
            });

            // The same task either runs on the calling thread until it finishes or is queued to
            // the default scheduler without waiting.
            if (exportPayload.WaitForCompletion)
            {
                exportTask.RunSynchronously();
            }
            else
            {
                exportTask.Start();
            }
        }

        /// <summary>
        /// Returns true when the target can be written: either no file exists, or the user chose to
        /// overwrite and the file is neither read-only nor denied to the current user. In that case
        /// the file is deleted first. Read-only and permission failures add the full path to error,
        /// while a skip adds nothing.
        /// </summary>
        private bool TargetPathIsAvailable(string filepath, ICollection<string> error)
        {
            if (!File.Exists(filepath))
            {
                return true;
            }
            // The user is asked before the read-only and permission checks, so the dialog can
            // appear for a file that is then reported as not writable.
            if (ShouldSkip(filepath))
            {
                _logger.Info($"Export of file {filepath} was skipped.");
                return false;
            }

            if (filepath.IsFileReadOnly())
            {
                _logger.Warn($"Can't overwrite file {filepath} because it is readonly.");
                error.Add(filepath);
                return false;
            }
            if (!filepath.HasCurrentUserPermissionToWriteOnFile())
            {
                _logger.Warn($"User has no rights, to overwrite file {filepath}");
                error.Add(filepath);
                return false;
            }
            File.Delete(filepath);
            return true;
        }

        private bool ShouldSkip(string exportFilePath)
        {
            var buttonOverwrite = new Option(Resources.RasterImageExportOverwriteDialogOptionOverwrite);
            var buttonSkip = new Option(Resources.RasterImageExportOverwriteDialogOptionSkip);
            var data = new OptionsDialogData(ApplicationInfo.Product, string.Format(Resources.RasterImageExportOverwriteDialogQuestion, exportFilePath), new List<Option>() { buttonOverwrite, buttonSkip });
            // Compares references, so only the exact buttonSkip instance counts as skip; any other
            // result, including the overwrite option, leads to overwriting.
            return (object)_dialogService.ShowOptionsDialog(data) == (object)buttonSkip;
        }
    }
}
