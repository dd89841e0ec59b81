/*
 * Provides local-disk file and directory operations for derived storage services, and raises
 * events when it creates or deletes a directory. A single reader/writer lock per instance lets
 * FileExists and Load read while SaveFileAsync swaps a finished file into place, so in-process
 * readers never catch the moment when the destination is briefly missing. Saving streams into a
 * temp file beside the target, moves any existing file to a backup name, moves the temp file in,
 * and restores the backup if that move failed. Directory creation and deletion go through two
 * private helpers, which invoke the event fields after the file-system call succeeds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Extensions.IO
{
    /// <summary>
    /// Base Class for File Storage Services. Implements <seealso cref="IDirectoryWatcher"/> to provide
    /// folder creation and deletion events. 
    /// </summary>
    public abstract class FileStorage : IDirectoryWatcher
    {
        /// <summary>
        /// Recursion is allowed, so a derived class that overrides a member can call back into
        /// FileExists or Load while already holding this lock on the same thread.
        /// </summary>
        private readonly ReaderWriterLockSlim _bufferedLock;
        private readonly ILogger _logger;
        /// <summary>
        /// Backing fields for the two events, updated by the custom add/remove accessors. The
        /// constructor sets each to a no-op lambda, which is why the helpers invoke them without a
        /// null check.
        /// </summary>
        private DirectoryPayload EventHandlerDirectoryCreated;
        private DirectoryPayload EventHandlerDirectoryDeleted;

        /// <summary>
        /// Constructor of the base file storage
        /// </summary>
        /// <param name="loggerService">Logging service</param>
        protected FileStorage(ILoggerService loggerService)
        {
            // The lock belongs to the instance, so two FileStorage objects writing the same path
            // do not block each other.
            _bufferedLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

            // Callers cannot reach these no-op lambdas, so Delegate.Remove in the accessors cannot
            // strip them and the fields keep a callable delegate.
            EventHandlerDirectoryCreated = directoryFullName => { };
            EventHandlerDirectoryDeleted = directoryFullName => { };

            // GetType() returns the runtime type, so the logger is named after the concrete
            // subclass, not FileStorage.
            _logger = loggerService.GetLogger(GetType());
        }

        /// <inheritdoc />
        public virtual bool FileExists(string filePath)
        {
            bool result;

            try
            {
                // The read lock blocks while SaveFileAsync holds the write lock, so a reader sees
                // either the old file or the new one.
                _bufferedLock.EnterReadLock();
                result = File.Exists(filePath);
            }
            finally
            {
                _bufferedLock.ExitReadLock();
            }

            return result;
        }

        /// <inheritdoc />
        public virtual FileStream LoadFile(string filePath)
        {
            GuardFileName(filePath);

            // The stream is opened outside the lock and the caller owns it. FileShare.Read lets
            // other readers open the file, but a File.Move in SaveFileAsync may fail while it
            // stays open.
            return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <inheritdoc />
        public virtual byte[] Load(string filePath)
        {
            GuardFileName(filePath);

            byte[] result;

            try
            {
                _bufferedLock.EnterReadLock();
                // Reading the whole file under the read lock keeps SaveFileAsync from swapping the
                // file halfway through the read.
                result = File.ReadAllBytes(filePath);
            }
            finally
            {
                _bufferedLock.ExitReadLock();
            }

            return result;
        }

        /// <inheritdoc />
        public virtual async Task SaveFileAsync(Stream stream, string filePath,
            CancellationToken cancellationToken = default)
        {
            //
            // Arguments check
            //

            Assertion.NotNull(stream, () => stream);
            Assertion.NotNullOrEmpty(filePath, () => filePath);

            // Cancellation seen before any work returns quietly. Cancellation after copying has
            // started throws OperationCanceledException instead.
            if (cancellationToken.IsCancellationRequested)
                return;

            //
            // Arguments adjustments
            //

            // Need absolute path to avoid issues with current dir, when you close a file it sets the
            // current directory to to the directory the file it was saving resides in
            var absoluteDirectoryPath = Path.GetDirectoryName(filePath);

            // A bare file name such as "report.bin" gives an empty directory name and is rejected,
            // so the temp and backup files always have a folder to live in.
            if (string.IsNullOrEmpty(absoluteDirectoryPath))
            {
                throw new FenterixMissingFolderException(string.Format(ExceptionResources.DirectoryNotFound, filePath), filePath);
            }

            // Creating the folder here raises DirectoryCreated only when it was actually missing.
            if (Directory.Exists(absoluteDirectoryPath) == false)
                DoCreateDirectory(absoluteDirectoryPath);

            // Rewinds seekable sources so the whole content is saved even if the caller has
            // already read from it. Non-seekable streams are copied from where they are.
            if (stream.CanSeek)
                stream.Position = 0;

            //
            // Save content
            //

            var destinationFilePath = filePath;
            // The temp file sits in the same folder as the target, for example "C:\data\a.bin"
            // becomes "C:\data\_tmp_a.bin_" plus eight characters, so the later File.Move stays on
            // one volume.
            string tempDestination = GetTempFileName(destinationFilePath);

            try
            {
                // Streams are disposed (using)
                using (var destinationStream = new FileStream(tempDestination, mode: FileMode.Create))
                {
                    // Buffer of 4096 * 20 = 81920 bytes.
                    const int sectorSize = 4096 * 20; // streaming 80 KB-packets
                    var bytes = new byte[sectorSize];
                    var hasContent = false;

                    int read;
                    while ((read = await stream.ReadAsync(bytes, 0, bytes.Length).ConfigureAwait(false)) > 0)
                    {
                        // Checked once per chunk after a read succeeds, so a cancelled save stops
                        // before writing that chunk. The outer finally then removes the partial
                        // temp file.
                        cancellationToken.ThrowIfCancellationRequested();

                        // Once a non-zero byte has been seen, later chunks skip this scan. The
                        // flag only drives the warning below and never stops the save.
                        if (!hasContent)
                        {
                            for (var i = 0; i < bytes.Length; i++)
                            {
                                if (bytes[i] != 0)
                                {
                                    hasContent = true;
                                    break;
                                }
                            }
                        }

                        await destinationStream
                            .WriteAsync(bytes, 0, read, cancellationToken)
                            .ConfigureAwait(false);
                    }

                    // Flush(true) also asks the OS to write its buffers to disk before the temp
                    // file replaces the real one.
                    destinationStream.Flush(true);
                    // Both handles are closed here rather than at the end of the using, so the
                    // temp file is unlocked before it is moved. The source stream is closed too,
                    // and callers cannot read it afterwards.
                    destinationStream.Close();
                    stream.Close();

                    if (!hasContent)
                    {
                        _logger.Warn("Writing a file with all bytes zero: " + destinationFilePath);
                    }

                    bytes = null;
                }

                // A second random name, used to park the current destination file during the swap.
                var backupFilePath = GetTempFileName(destinationFilePath);

                // Taken outside the try so that ExitWriteLock in the finally only runs once the
                // lock is held.
                _bufferedLock.EnterWriteLock();
                try
                {
                    // Moving the old file aside, rather than deleting it, keeps a copy that the
                    // finally below can restore.
                    if (File.Exists(destinationFilePath))
                    {
                        _logger.Debug($"Moving file '{destinationFilePath}' to temp file '{backupFilePath}'");
                        File.Move(destinationFilePath, backupFilePath);
                        if (File.Exists(destinationFilePath))
                        {
                            _logger.Error($"The original file '{destinationFilePath}' could not be moved to the temp file '{backupFilePath}'");
                        }
                        _logger.Debug($"Moving was successful. Source file exist: {File.Exists(destinationFilePath)}, Destination file exist: {File.Exists(backupFilePath)} ");
                    }

                    _logger.Debug($"Moving temp file '{tempDestination}' to destination '{destinationFilePath}'");
                    // File.Move does not overwrite, so the destination must already have been
                    // moved away.
                    File.Move(tempDestination, destinationFilePath);
                    if (!File.Exists(destinationFilePath))
                    {
                        _logger.Error($"The temp file '{tempDestination}' could not be moved to the destination file '{destinationFilePath}'");
                    }
                    _logger.Debug($"Moving was successful. Source file exist: {File.Exists(tempDestination)}, Destination file exist: {File.Exists(destinationFilePath)} ");
                }
                finally
                {
                    try
                    {
                        // Puts the original back if the new file could not be moved into place.
                        if (File.Exists(backupFilePath) && !File.Exists(destinationFilePath))
                            File.Move(backupFilePath, destinationFilePath);
                    }
                    finally
                    {
                        // Released before the backup is deleted, so readers are not held up by the
                        // delete retries.
                        _bufferedLock.ExitWriteLock();
                    }

                    if (File.Exists(backupFilePath))
                    {
                        // A failed delete is logged and retried but never thrown, so a stuck
                        // backup does not fail a save that has already succeeded.
                        TryDeleteFile(backupFilePath, TimeSpan.FromSeconds(1), 3, $"Deleting temp file '{backupFilePath}'");

                        _logger.Debug($"Temp file deleted: {!File.Exists(backupFilePath)}");
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                _logger.Warn($"The operation of saving file '{filePath}' was cancelled", ex);
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error saving file '{filePath}'", ex);
                throw;
            }
            finally
            {
                // Covers cancellation, write errors and a failed move into place. After a
                // successful save the temp name no longer exists and nothing is deleted.
                if (File.Exists(tempDestination))
                {
                    _logger.Warn(
                        $"Temp file '{tempDestination}' for destination file '{destinationFilePath}' still exists after operation was completed. Deleting temp file.");
                    File.Delete(tempDestination);
                }
            }
        }

        /// <summary>
        /// Deletes a file and absorbs IOException by retrying. The loop continues while retryCount
        /// &gt;= 0, so retryCount 3 gives up to four attempts: failures leave 2, 1, 0, then -1,
        /// which ends the loop. After the last failure it returns without throwing, and other
        /// exception types are not caught.
        /// </summary>
        private void TryDeleteFile(string filePath, TimeSpan sleepTime, int retryCount, string logMessage)
        {
            do
            {
                try
                {
                    _logger.Debug(logMessage);
                    File.Delete(filePath);

                    return; // Success
                }
                catch (IOException ex)
                {
                    _logger.Error(string.Format("Could not execute the following action (remaining retries: {0}: {1}",
                        retryCount, logMessage), ex);

                    retryCount--;

                    Thread.Sleep(sleepTime);

                    // Collecting and running finalizers between attempts lets unreferenced streams
                    // release their file handles before the next try.
                    GC.Collect();

                    GC.WaitForPendingFinalizers();
                }
            } while (retryCount >= 0);
        }

        /// <summary>
        /// Deletes the specified file
        /// </summary>
        /// <param name="filePath">The full qualified file path that should be deleted. Include directory name.</param>
        public virtual void DeleteFile(string filePath)
        {
            Assertion.NotNullOrEmpty(filePath, () => filePath);

            // A missing file is not an error: nothing is deleted and nothing is logged.
            if (File.Exists(filePath))
            {
                // Sets file attribute to normal in case a readonly file is deleted.
                File.SetAttributes(filePath, FileAttributes.Normal);

                File.Delete(filePath);

                _logger.Info("File '" + filePath + "' deleted.");
            }
        }

        /// <summary>
        /// Deletes directory and optionally all of its subdirectories.
        /// </summary>
        /// <param name="absoluteDirPath">The absolute dir path that should be deleted.</param>
        /// <param name="includeSubDir">Set to true to delete this directory and its subdirectories</param>
        public virtual void DeleteDirectory(string absoluteDirPath, bool includeSubDir = true)
        {
            Assertion.NotNullOrEmpty(absoluteDirPath, () => absoluteDirPath);

            // A missing directory is ignored, and DirectoryDeleted is not raised for it.
            if (Directory.Exists(absoluteDirPath))
            {
                // With includeSubDir false, Directory.Delete throws IOException if the directory
                // is not empty, and no event fires.
                DoDeleteDirectory(absoluteDirPath, includeSubDir);
            }
        }

        /// <inheritdoc />
        public virtual long GetFileSize(string filePath)
        {
            // A missing file throws FenterixMissingFileException rather than the
            // FileNotFoundException FileInfo.Length would raise.
            GuardFileName(filePath);

            var fileInfo = new FileInfo(filePath);
            return fileInfo.Length;
        }

        /// <inheritdoc />
        public virtual void CopyFile(string sourceFileLocation, string destinationFilePath,
            bool overwriteIfExist = false)
        {
            //
            // Arguments check
            //

            Assertion.NotNullOrEmpty(sourceFileLocation, () => sourceFileLocation);
            Assertion.NotNullOrEmpty(destinationFilePath, () => destinationFilePath);

            if (!File.Exists(sourceFileLocation))
                throw new FenterixMissingFileException(
                    string.Format(CultureInfo.CurrentCulture, ExceptionResources.SpecifiedFileNotFound,
                        sourceFileLocation), sourceFileLocation);

            //
            // Prepare destination
            //

            var destinationDir = Path.GetDirectoryName(destinationFilePath);
            // GetDirectoryName returns null for a root path, which has no parent folder to create.
            if (destinationDir == null) throw new FenterixWriteException("Could not create directory " + destinationFilePath);

            // Called even when the folder already exists. CreateDirectory then does nothing, but
            // DirectoryCreated still fires.
            DoCreateDirectory(destinationDir);

            // Clearing the attributes keeps a read-only destination from blocking the overwrite.
            if (overwriteIfExist && File.Exists(destinationFilePath))
                File.SetAttributes(destinationFilePath, FileAttributes.Normal);

            //
            // Copy file
            //

            File.Copy(sourceFileLocation, destinationFilePath, overwriteIfExist);
        }

        /// <inheritdoc />
        public virtual void CopyDirectory(string sourceFullPath, string destinationFullPath, bool copySubDirs,
            bool overwriteIfExists = false)
        {
            // Get the subdirectories for the specified directory.
            var dir = new DirectoryInfo(sourceFullPath);

            if (!dir.Exists)
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: "
                                                     + sourceFullPath);

            // Read before the destination is created, so this list reflects the source as it was
            // when the call started.
            var dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destinationFullPath)) DoCreateDirectory(destinationFullPath);

            // Get the files in the directory and copy them to the new location.
            var files = dir.GetFiles();

            for (var i = 0; i < files.Length; i++)
            {
                var file = files[i];
                var temppath = Path.Combine(destinationFullPath, file.Name);
                // Without overwriteIfExists, an existing file at the target makes CopyTo throw,
                // and files copied before it stay in place.
                file.CopyTo(temppath, overwriteIfExists);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (!copySubDirs) return;

            for (var i = 0; i < dirs.Length; i++)
            {
                var subdir = dirs[i];
                var temppath = Path.Combine(destinationFullPath, subdir.Name);
                // Recursion always passes true, so every level below is copied once copySubDirs is
                // true at the top.
                CopyDirectory(subdir.FullName, temppath, true, overwriteIfExists);
            }
        }

        /// <summary>
        /// Shared precondition for the read methods: a non-empty path checked with
        /// Assertion.NotNullOrEmpty, and an existing file.
        /// </summary>
        private static void GuardFileName(string filePath)
        {
            Assertion.NotNullOrEmpty(filePath, () => filePath);

            if (!File.Exists(filePath))
                throw new FenterixMissingFileException(string.Format(CultureInfo.CurrentCulture,
                    ExceptionResources.SpecifiedFileNotFound, filePath), filePath);
        }

        /// <summary>
        /// Creates the dir and notifies the subscribers.
        /// </summary>
        /// <param name="dir">The dir.</param>
        private void DoCreateDirectory(string dir)
        {
            Directory.CreateDirectory(dir);
            // Raised only after CreateDirectory returns. If it throws, subscribers are not
            // notified.
            EventHandlerDirectoryCreated(dir);
        }

        private void DoDeleteDirectory(string absoluteDirPath, bool includeSubDir)
        {
            Directory.Delete(absoluteDirPath, includeSubDir);
            // Handlers run synchronously on the calling thread, so an exception from a handler
            // reaches the caller of DeleteDirectory.
            EventHandlerDirectoryDeleted(absoluteDirPath);
        }

        # region IStorageService implementation

        /// <summary>
        /// Handlers you can subscribe to, which are fired as soon as a new directory was created.
        /// </summary>
        public event DirectoryPayload DirectoryCreated
        {
            add
            {
                // Lock-free subscribe: builds a combined delegate from a snapshot and retries if
                // another thread changed the field in the meantime, so no concurrent add or remove
                // is lost.
                DirectoryPayload prev, current;
                do
                {
                    prev = EventHandlerDirectoryCreated;
                    current = (DirectoryPayload)Delegate.Combine(prev, value);
                } while (Interlocked.CompareExchange(ref EventHandlerDirectoryCreated, current, prev) != prev);
            }
            remove
            {
                // Same compare-and-swap loop as add. Removing a handler that was never added
                // leaves the delegate unchanged.
                DirectoryPayload prev, current;
                do
                {
                    prev = EventHandlerDirectoryCreated;
                    current = (DirectoryPayload)Delegate.Remove(prev, value);
                } while (Interlocked.CompareExchange(ref EventHandlerDirectoryCreated, current, prev) != prev);
            }
        }

        /// <summary>
        /// Handlers you can subscribe to, which are fired as soon as a new directory was deleted.
        /// </summary>
        public event DirectoryPayload DirectoryDeleted
        {
            add
            {
                // Same lock-free combine loop as DirectoryCreated, working on the deleted-event
                // field.
                DirectoryPayload prev, current;
                do
                {
                    prev = EventHandlerDirectoryDeleted;
                    current = (DirectoryPayload)Delegate.Combine(prev, value);
                } while (Interlocked.CompareExchange(ref EventHandlerDirectoryDeleted, current, prev) != prev);
            }
            remove
            {
                // Lock-free removal for the deleted event, retried until the swap succeeds.
                DirectoryPayload prev, current;
                do
                {
                    prev = EventHandlerDirectoryDeleted;
                    current = (DirectoryPayload)Delegate.Remove(prev, value);
                } while (Interlocked.CompareExchange(ref EventHandlerDirectoryDeleted, current, prev) != prev);
            }
        }

        # endregion

        /// <summary>
        /// Builds a sibling name with eight characters of a new GUID, for example
        /// "_tmp_a.bin_3f2a9c1b". Save calls it twice, for the temp file and the backup, and each
        /// call gets its own random part.
        /// </summary>
        internal static string GetTempFileName(string originalFilePath)
        {
            var path = Path.GetDirectoryName(originalFilePath);
            var name = Path.GetFileName(originalFilePath);
            const int randomCharCount = 8;

            // Format "D" starts with eight hex digits before the first hyphen, so the random part
            // is exactly those digits.
            var randomName = Guid.NewGuid().ToString("D").Substring(0, randomCharCount);

            return Path.Combine(path, "_tmp_" + name + "_" + randomName);
        }
    }
}
