/*
 * Holds one exclusively opened FileStream on a named file for the lifetime of the object. The
 * constructor first creates the file if needed, granting write access to everyone. It then asks
 * the subclass to open the file in its own mode, retrying once a second up to a given count.
 * Writes and reads go through short-lived BinaryWriter or BinaryReader instances that leave the
 * stream open. Dispose releases the file.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace Evvovik.Galdedor.SlidaCore.FileHandling
{
    public abstract class BinaryFileHandler : IDisposable
    {
        protected readonly String fullFileName;
        protected readonly Encoding encoding;
        /// <summary>
        /// Opened once in the constructor and shared by all operations until Dispose, so position
        /// changes by one call affect the next.
        /// </summary>
        protected readonly FileStream fileStream;

        protected BinaryFileHandler(string fullFileNameName, Encoding encoding, int maxOpenTries)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            if (String.IsNullOrWhiteSpace(fullFileNameName))
            {
                throw new ArgumentNullException("fullFileNameName");
            }

            fullFileName = fullFileNameName;
            this.encoding = encoding;
            // The file must exist before opening, because the overwriter opens with FileMode.Open,
            // which fails on a missing file.
            CreateEmptyFileIfMissing();
            fileStream = TryOpenFileExclusive(maxOpenTries);
        }

        /// <summary>
        /// Subclasses choose the FileMode and FileAccess. Any exception thrown here counts as a
        /// failed attempt.
        /// </summary>
        protected abstract FileStream OpenFileExclusive();

        private void CreateEmptyFileIfMissing()
        {
            if (File.Exists(fullFileName))
            {
                return;
            }

            // The handle from File.Create is disposed at once so that it does not block the
            // exclusive open that follows.
            using (var fileStream = File.Create(fullFileName))
            {
                // we have to take care of the connection nicely
            }

            // Permissions are only added to files created here; an existing file keeps its access
            // rules.
            AddWriteRightsToEveryone();
        }

        /// <summary>
        /// Writes the bytes raw at the current stream position and then flushes them to the file.
        /// </summary>
        public void AppendByteArray(Byte[] content)
        {
            using (var writer = new BinaryWriter(fileStream, encoding, leaveOpen: true))
            {
                writer.Write(content);
                writer.Flush();
                writer.Close();
            }
            fileStream.Flush();
        }

        /// <summary>
        /// Makes up to timesToTry attempts, sleeping one second after each failure, including the
        /// last. Three failing attempts take about three seconds before the exception. A count of
        /// zero or less throws without trying.
        /// </summary>
        private FileStream TryOpenFileExclusive(int timesToTry)
        {
            for (var i = 0; i < timesToTry; i++)
            {
                try
                {
                    return OpenFileExclusive();
                }
                catch (Exception)
                {
                    Thread.Sleep(1000);
                }
            }

            throw new Exception(String.Format("Error opening slida file. '{0}' tries exceeded.", timesToTry));
        }

        /// <summary>
        /// Adds an allow rule for Write to the well-known World SID on the file's existing access
        /// control list.
        /// </summary>
        private void AddWriteRightsToEveryone()
        {
            // Add the FileSystemAccessRule to the security settings. 
            FileSystemAccessRule accessRule = new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.Write, AccessControlType.Allow);

            // Get a FileSecurity object that represents the 
            // current security settings.
            FileSecurity fileSecurity = File.GetAccessControl(fullFileName);
            
            fileSecurity.AddAccessRule(accessRule);
            File.SetAccessControl(fullFileName, fileSecurity);
        }

        public void Dispose()
        {
            // Closes the handle, letting other processes open the file again.
            fileStream.Dispose();
        }
    }
}
