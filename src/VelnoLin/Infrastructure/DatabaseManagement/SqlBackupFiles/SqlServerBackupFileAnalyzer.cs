/*
 * Reads a fixed-size block from the start of a SQL Server backup file and passes it to
 * SqlServerBackupFileHeaderParser, either for full file info or just the backup type. Both public
 * methods share one private loader and differ only in the byte count they request and the parse
 * call they make. A bad path, a failed open or a short read raises an exception before any parsing
 * happens.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    public class SqlServerBackupFileAnalyzer
    {
        public async Task<SqlServerBackupFileInfo> AnalyzeSqlServerBackupFileAsync(string fullFileName, CancellationToken cancellationToken)
        {
            // The same token goes to the parser, so cancellation can also stop parsing, not just
            // the read.
            var headerBytes = await LoadSqlBackupFileHeaderBytesAsync(fullFileName, SqlServerBackupFileHeaderParser.SqlBackupFileHeaderSize, cancellationToken);
            return SqlServerBackupFileHeaderParser.ParseBackupFile(headerBytes,cancellationToken);
        }

        public async Task<SqlServerBackupFileType> AnalyzeSqlServerBackupFileTypeAsync(string fullFileName, CancellationToken cancellationToken)
        {
                        
            // Only SqlServerBackupTypeHeaderSize bytes are read, and only ParseBackupFileType runs
            // on them.
            var headerBytes =await LoadSqlBackupFileHeaderBytesAsync(fullFileName, SqlServerBackupFileHeaderParser.SqlServerBackupTypeHeaderSize, cancellationToken);
            return SqlServerBackupFileHeaderParser.ParseBackupFileType(headerBytes);
        }

        /// <summary>
        /// Reads the given number of header bytes from the start of a file
        /// </summary>
        private static async Task<byte[]> LoadSqlBackupFileHeaderBytesAsync(string fullFileName, int headerSize, CancellationToken cancellationToken)
        {
            // Null, empty or whitespace-only paths fail here, before any file access.
            if (string.IsNullOrWhiteSpace(fullFileName))
            {
                throw new ArgumentException(nameof(fullFileName));
            }

            // The using block closes the stream whether the read succeeds, throws or is cancelled.
            using (var fileStream = File.OpenRead(fullFileName))
            {
                var headerBytes = new byte[headerSize];
                var bytesRead = await fileStream.ReadAsync(headerBytes, 0,headerSize, cancellationToken);

                // Only one ReadAsync call is made, so any other count, e.g. 100 bytes read when
                // 512 were requested, throws rather than returning a partly filled buffer.
                if (bytesRead!=headerSize)
                {
                    var errorString = new StringBuilder();
                    errorString.Append("Insufficient bytes read from file '" + fullFileName + "'. "); 
                    errorString.Append($"Requested bytes: '{headerSize}'. ");
                    errorString.Append($"Read bytes: '{bytesRead}'.");
                    throw new SqlServerBackupFileException(errorString.ToString());
                }
                return headerBytes;
            }

        }
    }
}
