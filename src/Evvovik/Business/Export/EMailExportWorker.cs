/*
 * Exports raster images as e-mail attachments. Each item is rendered, encoded into the payload's
 * file format and written into a per-user temporary folder, and the written files are then handed
 * to the MAPI mail service in one call. The work runs inside a Task that owns a progress sequence,
 * advances it one step per item and gathers failed items for one final confirm message.
 * ExportTools holds the rendering and encoding shared with the disk export worker: it caps the
 * render size and returns the encoded stream that each worker copies to its target file.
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
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Messaging.Email.Contracts;
using Size = System.Windows.Size;

namespace Evvovik.Business.Export
{
    public class EMailExportWorker : IEMailExportWorker
    {
        private readonly ILogger _logger;
        
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        
        private readonly IConfirmMessageController _confirmMessageController;
        
        private readonly IImporterExporterLocator _importerExporterLocator;

        private readonly IMapiEmailService _mapiEmailService;
        /// <summary>
        /// Resolved once per worker instance; every attachment is written directly into this folder
        /// under the item's own file name.
        /// </summary>
        private readonly string _tempFolderForAttachments;

        public EMailExportWorker(ILoggerService loggerService, Func<IProgressSequence> progressSequenceFactory, IConfirmMessageController confirmMessageController, IImporterExporterLocator importerExporterLocator, IMapiEmailService mapiEmailService)
        {
            _logger = loggerService.GetLogger(GetType());
            _progressSequenceFactory = progressSequenceFactory;
            _confirmMessageController = confirmMessageController;
            _importerExporterLocator = importerExporterLocator;
            _mapiEmailService = mapiEmailService;
            _tempFolderForAttachments = FolderManager.ProvideUserTempFolder("MapiEmailService");
        }

        /// <summary>
        /// Export is allowed only when the mail service reports a configured mail profile;
        /// ExportItems does not repeat this check itself.
        /// </summary>
        public bool CanExport()
        {
            return _mapiEmailService.IsOutlookProfileConfigured();
        }
        
        public void ExportItems(EMailExportPayload exportPayload)
        {
            // The exporter is looked up once, before the task is built, from the format's
            // extension and is shared by every item in the loop.
            var rasterImageExporter = _importerExporterLocator.GetExporter(exportPayload.CodecFileFormat.SupportedFormatExtension) as IRasterImageFileExporter;
            // Nothing runs until the task is started at the end of the method, so the payload is
            // read on whichever thread the task runs on.
            var exportTask = new Task(() =>
            {
                using (var sequence = _progressSequenceFactory())
                {
                    // Progress runs from 0 to the item count, and PublishProgress below advances
                    // it by one per item, whether or not that item succeeded.
                    sequence.PublishStart(Resources.ExportProgressShortDescription, string.Format(Resources.ExportProgressStartDescription, exportPayload.ExportItems.Count()), 0, 0, exportPayload.ExportItems.Count());
                    var actualProgress = 0;
                    var errorFiles = new List<string>();
                    // Holds only files that were written completely; these become the mail
                    // attachments.
                    var mailAttachmentFiles = new List<string>();

                    foreach (var exportItem in exportPayload.ExportItems)
                    {
                        var targetFilepath = Path.Combine(_tempFolderForAttachments, exportItem.FileName);
                        sequence.LongDescription = string.Format(Resources.ExportProgressDescription, targetFilepath);

                        try
                        {
                            // Removes a file of the same name left in the temp folder before the
                            // new one is created.
                            HandleOverwrite(targetFilepath);

                            using (var encodedStream = ExportTools.GetEncodedStream(exportPayload.Anonymize, exportPayload.CodecFileFormat, exportItem, rasterImageExporter))
                            using (var fs = new FileStream(targetFilepath, FileMode.Create))
                            {
                                encodedStream.CopyTo(fs);
                                // Added only after CopyTo returns, so a failed encode or write
                                // never becomes an attachment.
                                mailAttachmentFiles.Add(targetFilepath);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing item is logged and recorded by file name, and the loop
                            // goes on with the next item instead of aborting the export.
                            _logger.Error($"Error exporting {exportItem.FileName}", ex);
                            errorFiles.Add(exportItem.FileName);
                        }
                        sequence.PublishProgress(++actualProgress);
                    }

                    // No mail is created when every item failed or the payload had no items.
                    if (mailAttachmentFiles.Any())
                    {
                        try
                        {
                            _mapiEmailService.WriteMail(mailAttachmentFiles, exportPayload.Subject, exportPayload.Body, exportPayload.RecipientAddress, exportPayload.SendDirectly);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("Error creating mail in outlook", ex);
                            // If the mail cannot be created, every written attachment counts as
                            // failed; these entries are full temp paths rather than bare file
                            // names.
                            errorFiles.AddRange(mailAttachmentFiles);
                        }
                    }

                    // With SendDirectly set, failures are only logged and no message is shown.
                    if (!exportPayload.SendDirectly && errorFiles.Any())
                    {
                        // Aggregate throws on an empty sequence, which the Any check rules out; it
                        // joins the entries one per line under the error text, so a.png and b.png
                        // appear on two lines.
                        var message = $"{Resources.ExportItemErrorText}\n{errorFiles.Aggregate((l, r) => l + "\n" + r)}";
                        _confirmMessageController.Show(new ConfirmMessage(message));
                    }
                }
            });

            // RunSynchronously runs the task on the calling thread, so the method returns only
            // after the mail step; Start queues it to the default scheduler and returns at once.
            if (exportPayload.WaitforCompletion)
            {
                exportTask.RunSynchronously();
            }
            else
            {
                exportTask.Start();
            }
        }

        private static void HandleOverwrite(string filepath)
        {
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
        }
    }

    internal static class ExportTools
    {
        /// <summary>
        /// Returns the render target size. A 1024x768 raster image keeps 1024x768, while a
        /// 4000x1000 image or any non-raster media gets 2048x2048.
        /// </summary>
        internal static Size LimitSize(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel is IRasterImageModel rasterImageModel)
            {
                var imageHeader = rasterImageModel.GetDefaultSourceInstance().RasterImage.Header;
                if (imageHeader.PixelWidth <= 2048 && imageHeader.PixelHeight <= 2048)
                {
                    return new Size(imageHeader.PixelWidth, imageHeader.PixelHeight); // Any size up to 2048x2048 is used as is.
                }
            }

            return new Size(2048, 2048); // Anything else is limited to that space.
        }

        internal static Stream GetEncodedStream(bool anonymize, CodecFileFormat exportFormat, IRasterImageExportItem exportItem, IRasterImageFileExporter rasterImageEncoder)
        {
            var limitedSize = LimitSize(exportItem.ExportableImageViewInfo.MediaBase);
            // The scale factor is the longer render side divided by 1000, never below 1: a
            // 2048x1536 render gives 2.048, and an 800x600 render gives 1.
            var visualScaling = VisualScaling.Create(renderSize => Math.Max(Math.Max(renderSize.Width, renderSize.Height) / (1000), 1));
            // RenderBitmap reports the dpi it used through the out parameter, and that same value
            // is applied to both axes of the converted image.
            var rasterImage = exportItem.ExportableImageViewInfo.RenderBitmap(limitedSize, visualScaling, out var dpi).ToFenterixRasterImage(dpi, dpi);

            // The encoder receives the raw pixels and header plus the media model and the
            // anonymize flag; callers dispose the returned stream with a using block.
            return rasterImageEncoder.Export(rasterImage.PixelData, rasterImage.Header, exportFormat.SupportedFormatExtension, exportItem.ExportableImageViewInfo.MediaBase, anonymize);
        }
    }
}
