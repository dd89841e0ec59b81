using System;
using System.IO;
using System.Linq;
using System.Threading;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Api.AppServices.V3.Media
{
    internal class TempDataEraser : ISupportShutdown
    {
        private const int EraseIntervalMin = 10;
        private const int EraseThreadLoopSleepTime = 500;

        private readonly DirectoryInfo _tmpDirectory;
        private readonly ILogger _logger;
        private readonly TimeSpan _fileExpirationTime = TimeSpan.FromHours(1);
        private bool _isRunning = true;

        public TempDataEraser(IMediaShare mediaShare, ILoggerService loggerService)
        {
            _tmpDirectory = new DirectoryInfo(mediaShare.GetAcquisitionTempDirectory());
            _logger = loggerService.GetLogger(GetType());

            new Thread(EraseThreadProc) {IsBackground = true, Name = "MediaServiceTempDataEraser"}.Start();
        }

        private void EraseThreadProc()
        {
            // lastEraseTime starts at MinValue so the first pass, once the directory exists,
            // erases at once instead of waiting ten minutes.
            var lastEraseTime = DateTime.MinValue;
            while (_isRunning)
            {
                var now = DateTime.Now;

                _tmpDirectory.Refresh();
                if (_tmpDirectory.Exists)
                {
                    if ((now - lastEraseTime).TotalMinutes > EraseIntervalMin)
                    {
                        try
                        {
                        // Only files one level down, inside subdirectories, are checked; files
                        // directly in the temp directory are never deleted. A file expires when it
                        // was last written more than one hour before this pass.
                        foreach (var file in _tmpDirectory
                            .EnumerateDirectories()
                            .SelectMany(it => it.EnumerateFiles("*.*"))
                            .Where(it => now - it.LastWriteTime > _fileExpirationTime))
                        {
                            TryAndSwallow(file.Delete, "Could not delete file: " + file.FullName);
                        }

                        // Runs after the file pass so directories emptied by it can go too.
                        // Directory.Delete without recursion fails on a directory that still holds
                        // files; that failure is only logged and retried on a later pass.
                        foreach (var directory in _tmpDirectory
                            .EnumerateDirectories()
                            .Where(it => now - it.CreationTime > _fileExpirationTime)
                            .Where(it => !it.GetDirectories().Any()))
                        {
                            TryAndSwallow(directory.Delete, "Could not delete directory: " + directory.FullName);
                        }

                        }
                        catch (Exception ex)
                        {
                            _logger.Warn("Could not clean up temp directory: " + _tmpDirectory.FullName, ex);
                        }
                        lastEraseTime = now;
                    }
                }

                // Sleeping 500 ms per loop means a stop request takes effect within about half a
                // second, while erasing still happens only every ten minutes.
                Thread.Sleep(EraseThreadLoopSleepTime);
            }
        }

        /// <summary>
        /// Only clears the flag; the thread exits after its current sleep or erase pass and is not
        /// joined.
        /// </summary>
        public void BeginStopNotificationAndEvents()
        {
            _isRunning = false;
        }

        public void EndStopNotificationAndEvents()
        {
        }

        /// <summary>
        /// Keeps one failing file or directory from ending the background thread.
        /// </summary>
        private void TryAndSwallow(Action del, string failMessage)
        {
            try
            {
                del();
            }
            catch (Exception ex)
            {
                _logger.Warn(failMessage, ex);
            }
        }
    }
}
