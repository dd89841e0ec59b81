/*
 * A background thread polls the acquisition temp directory every 500 ms and, at most once per ten
 * minutes, deletes files older than one hour inside its immediate subdirectories, then removes
 * subdirectories older than one hour that have no child directories. Shutdown clears a flag so the
 * loop ends after its current sleep.
 */
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Evvovik.Api.AppServices.V5.Media
{
    internal class TempDataEraser : ISupportShutdown
    {
        private readonly DirectoryInfo _tmpDirectory;
        private readonly ILogger _logger;
        /// <summary>
        /// Compared against LastWriteTime for files and CreationTime for directories.
        /// </summary>
        private readonly TimeSpan _fileExpirationTime = TimeSpan.FromHours(1);
        /// <summary>
        /// Cleared by BeginStopNotificationAndEvents to end the polling loop.
        /// </summary>
        private bool _isRunning = true;

        public TempDataEraser(IMediaShare mediaShare, ILoggerService loggerService)
        {
            _tmpDirectory = new DirectoryInfo(mediaShare.GetAcquisitionTempDirectory());
            _logger = loggerService.GetLogger(GetType());
            // A background thread does not keep the process alive on exit.
            var loopThread = new Thread(EraseThreadProcedure) {IsBackground = true, Name = "MediaServiceTempDataEraser"};
            loopThread.Start();
        }

        private void EraseThreadProcedure()
        {
            // MinValue makes the first pass run at once, because the difference exceeds ten
            // minutes.
            DateTime itemLastCheck = DateTime.MinValue; //run at least every 10 minutes
            while (_isRunning)
            {
                var now = DateTime.Now;
                // Refresh updates the cached Exists value so a directory created or removed since
                // the last loop is noticed.
                _tmpDirectory.Refresh();
                if (_tmpDirectory.Exists)
                {
                    // A pass at 12:00 means the next one runs on the first loop after 12:10.
                    if ((now - itemLastCheck).TotalMinutes > 10)
                    {
                        try
                        {
                        //delete single files
                        var filesToRemove = _tmpDirectory
                            .EnumerateDirectories()
                            .SelectMany(directoryInfo => directoryInfo.EnumerateFiles("*.*"))
                            .Where(fileInfo => (now - fileInfo.LastWriteTime) > _fileExpirationTime);
                        foreach (var fileInfo in filesToRemove)
                        {
                            TryWithSilentLogOnError(fileInfo.Delete, "Could not delete file: " + fileInfo.FullName);
                        }

                        //delete empty directories
                        var directoriesToRemove = _tmpDirectory
                            .EnumerateDirectories()
                            .Where(directoryInfo => (now - directoryInfo.CreationTime) > _fileExpirationTime)
                            .Where(directoryInfo => !directoryInfo.GetDirectories().Any());
                        // Delete without the recursive flag throws if the directory still holds
                        // files; that failure is logged and the directory is skipped.
                        foreach (var dir in directoriesToRemove)
                        {
                            TryWithSilentLogOnError(dir.Delete, "Could not delete directory: " + dir.FullName);
                        }

                        }
                        catch (Exception ex)
                        {
                            _logger.Warn("Could not clean up temp directory: " + _tmpDirectory.FullName, ex);
                        }
                        // Set even when the pass threw, so a failing pass waits a full interval
                        // before retrying.
                        itemLastCheck = now;
                    }
                }
                Thread.Sleep(500);
            }
        }

        #region ISupportShutdown

        public void BeginStopNotificationAndEvents()
        {
	        _isRunning = false;
        }

        public void EndStopNotificationAndEvents()
        {
			//no code
        }

        #endregion

        /// <summary>
        /// Logs per-item failures so one locked file does not stop the rest of the pass.
        /// </summary>
        private void TryWithSilentLogOnError(Action action, string failMessage)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                _logger.Warn(failMessage, ex);
            }
        }
    }
}
