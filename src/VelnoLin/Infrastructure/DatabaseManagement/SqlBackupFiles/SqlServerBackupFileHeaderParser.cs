/*
 * Reads the first block of a SQL Server backup file, held as a byte array, and pulls out its
 * format marker, an internal version number and the database and server names. ParseBackupFile
 * drives the work. It classifies the header by its leading marker and stops for anything but the
 * TAPE format. It then reads a 16-bit version after the MSCI marker and takes both names from the
 * SCIN block. Version numbers go to SqlServerVersionInfoResolver for a major version and a label,
 * and SqlServerBackupFileStringExtensions decodes the names. Most problems found while parsing
 * become text in one shared hints list rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    // https://stackoverflow.com/a/54194037
    internal static class SqlServerBackupFileHeaderParser
    {
        private static readonly byte[] _sqlServerTapeBakFileHeaderIdentifier  = { 0x54, 0x41, 0x50, 0x45 }; // "TAPE"
        private static readonly byte[] _sqlServerMssqlBakFileHeaderIdentifier = { 0x4D, 0x53, 0x53, 0x51, 0x4C }; // "MSSQL"
        
        private static readonly byte[] _msciIdentifier = { 0x4D, 0x53, 0x43, 0x49 }; // "MSCI"
        
        private static readonly byte[] _sqlServerBakScinIdentifier = { 0x53, 0x43, 0x49, 0x4E }; // "SCIN"

        /// <summary>
        /// Exposed for callers; nothing in this class checks the length of headerBytes against it.
        /// </summary>
        public const int SqlBackupFileHeaderSize = 16384;

        // Tape-head identified with TAPE as the first 4 characters of the backup file
        // MS-head identified with MSSQL as the first 5 characters of the backup file
        public static readonly int SqlServerBackupTypeHeaderSize =
            Encoding.ASCII.GetBytes("TAPE").Length > Encoding.ASCII.GetBytes("MSSQL").Length
                ? Encoding.ASCII.GetBytes("TAPE").Length
                : Encoding.ASCII.GetBytes("MSSQL").Length;

        /// <summary>
        /// Only classifies the header; unlike ParseBackupFile it reads no version and no names.
        /// </summary>
        internal static SqlServerBackupFileType ParseBackupFileType(byte[] headerBytes)
            => headerBytes.DoParseBackupFileType();

        internal static SqlServerBackupFileInfo ParseBackupFile(byte[] headerBytes,
            CancellationToken cancellationToken)
        {
            // The same list instance is stored in the result and handed to ParseScinBlock, so
            // hints added later still appear in ParsingHints.
            var parsingHints = new List<string>();

            var sqlBackupFile = new SqlServerBackupFileInfo {ParsingHints = parsingHints};

            sqlBackupFile.SqlServerBackupFileType = headerBytes.DoParseBackupFileType();

            // MSSQL-format and unrecognised headers return here with only the type and one hint
            // set; every other property stays null.
            if (sqlBackupFile.SqlServerBackupFileType != SqlServerBackupFileType.TAPE)
            {
                parsingHints.Add(
                    "Parser currently supports only MS Sql Server backup files of type 'TAPE'.");

                return sqlBackupFile;
            }

            // Cancellation is checked only between stages, so a stage that has started runs to its
            // end.
            cancellationToken.ThrowIfCancellationRequested();

            short? internalSqlServerVersion = headerBytes.TryParseInternalSqlServerVersion();

            // Widening keeps null as null, so a header with no MSCI marker yields a null version,
            // a null major version and a null version string.
            sqlBackupFile.InternalSqlServerVersion = internalSqlServerVersion.HasValue
                ? (int?) internalSqlServerVersion.Value
                : default;

            sqlBackupFile.SqlServerMajorVersion = SqlServerVersionInfoResolver.TryGetMajorVersion(
                internalSqlServerVersion.HasValue
                    ? (int?) internalSqlServerVersion.Value
                    : default);

            sqlBackupFile.SqlServerVersionString = SqlServerVersionInfoResolver.TryGetSqlServerVersionString(
                internalSqlServerVersion.HasValue
                    ? (int?) internalSqlServerVersion.Value
                    : default);

            cancellationToken.ThrowIfCancellationRequested();

            (string dbName, string serverName) scinStringValues =
                headerBytes.ParseScinBlock(parsingHints);

            sqlBackupFile.DatabaseName = scinStringValues.dbName;
            sqlBackupFile.SqlServerInstanceFullName = scinStringValues.serverName;

            return sqlBackupFile;
        }

        /// <summary>
        /// Finds the first MSCI marker anywhere in the array and reads two bytes 172 bytes past its
        /// first byte, in the machine's byte order; it returns null only when the marker is absent.
        /// </summary>
        private static short? TryParseInternalSqlServerVersion(this byte[] headerBytes)
        {
            int msciIndex = headerBytes.StartingIndex(_msciIdentifier);

            if (msciIndex < 0)
                return default;

            int versionStartIndex = msciIndex + 172;

            return BitConverter.ToInt16(headerBytes, versionStartIndex);
        }

        private static (string dbName, string serverName) ParseScinBlock(this byte[] headerBytes,
            ICollection<string> hints)
        {
            // Every failure below adds one or more hints and returns a pair of nulls, so the
            // caller never gets just one of the two names.
            int scinBlockStartIndex = headerBytes.StartingIndex(_sqlServerBakScinIdentifier);

            // Hex text of the marker, such as "53-43-49-4E", used only inside hint messages.
            string scinIndexString = BitConverter.ToString(_sqlServerBakScinIdentifier);

            if (scinBlockStartIndex < 0)
            {
                hints.Add($"Cannot find '{scinIndexString}' block.");

                return (null, null);
            }

            int headerBytesLength = headerBytes.Length;

            int scinBlockLengthStartIndex = scinBlockStartIndex + _sqlServerBakScinIdentifier.Length;

            // The 4-byte block length sits right after the marker; this test also rejects a field
            // that would end exactly at the array end.
            if (scinBlockLengthStartIndex + sizeof(int) >= headerBytesLength)
            {
                hints.Add($"Cannot seek to length field of '{scinIndexString}' block.");

                return (null, null);
            }

            int scinBlockLength = BitConverter.ToInt32(headerBytes, scinBlockLengthStartIndex);

            // The length counts from the marker's first byte, not from after the length field: a
            // marker at 100 with length 200 ends at 300, and a 300-byte header rejects this
            // because the end must be a valid index.
            int scinBlockEndIndex = scinBlockStartIndex + scinBlockLength;

            if (scinBlockEndIndex >= headerBytesLength)
            {
                hints.Add("scinBlockIdentifier block end position is behind header length.");
                hints.Add($"Header length was: '{headerBytesLength}'");
                hints.Add($"End index was: '{scinBlockEndIndex}'");

                return (null, null);
            }

            // Two fixed positions inside the block give the database name's bounds as offsets from
            // the marker: a 4-byte end offset at +110 and a 2-byte start offset at +106.
            int scinDatabaseNameRelativeFieldStart = scinBlockStartIndex + 110;

            int scinDatabaseNameRelativeFieldEnd = scinDatabaseNameRelativeFieldStart + sizeof(int);

            if (scinDatabaseNameRelativeFieldEnd >= headerBytes.Length)
            {
                hints.Add("End index of db name relative offset field is behind header length.");
                hints.Add($"Header length was: '{headerBytesLength}'");
                hints.Add($"End index was: '{scinDatabaseNameRelativeFieldEnd}'");

                return (null, null);
            }

            int scinDatabaseNameRelativeOffsetToFieldEnd =
                BitConverter.ToInt32(headerBytes, scinDatabaseNameRelativeFieldStart);

            int scinDatabaseNameFieldEnd = scinBlockStartIndex + scinDatabaseNameRelativeOffsetToFieldEnd;

            // An end equal to the block end is allowed and leaves an empty server name.
            if (scinDatabaseNameFieldEnd > scinBlockEndIndex)
            {
                hints.Add("End index of db name field is behind header length.");
                hints.Add($"Header length was: '{headerBytesLength}'");
                hints.Add($"End index was: '{scinDatabaseNameFieldEnd}'");

                return (null, null);
            }

            int scinDatabaseNameRelativeOffsetFieldStart = scinBlockStartIndex + 106;

            ushort scinDatabaseNameRelativeOffsetToFieldStart =
                BitConverter.ToUInt16(headerBytes, scinDatabaseNameRelativeOffsetFieldStart);

            int scinDatabaseNameFieldStart = scinBlockStartIndex + scinDatabaseNameRelativeOffsetToFieldStart;

            int scinDatabaseNameFieldLength = scinDatabaseNameFieldEnd - scinDatabaseNameFieldStart;

            // Example: with the marker at 100, a start offset of 130 and an end offset of 150 give
            // a name from 230 to 250, which is 20 bytes or 10 characters; a start past the end
            // would give a negative length, so it is rejected here.
            if (scinDatabaseNameFieldStart > scinDatabaseNameFieldEnd)
            {
                hints.Add("Start index of db name field is behind it's end index.");
                hints.Add($"Start index was: '{scinDatabaseNameFieldStart}'");
                hints.Add($"End index was: '{scinDatabaseNameFieldEnd}'");

                return (null, null);
            }

            string databaseName = SqlServerBackupFileStringExtensions.ConvertToString(
                new ArraySegment<byte>(headerBytes, scinDatabaseNameFieldStart,
                    scinDatabaseNameFieldLength).ToArray());

            int scinServerNameRelativeOffsetFieldStart =
                scinDatabaseNameFieldEnd; // The server name block always starts after the database name block

            // The server name fills the rest of the block: in the example above, with the block
            // ending at 300, it spans 250 to 300, which is 50 bytes or 25 characters.
            int scinServerNameFieldLength = scinBlockEndIndex - scinServerNameRelativeOffsetFieldStart;

            string scinServerName = SqlServerBackupFileStringExtensions.ConvertToString(
                new ArraySegment<byte>(headerBytes, scinServerNameRelativeOffsetFieldStart,
                    scinServerNameFieldLength).ToArray());

            return (databaseName, scinServerName);
        }

        /// <summary>
        /// Only a marker at index 0 counts, and TAPE is tested first; an array too short for either
        /// marker, including an empty one, gives UNKNOWN.
        /// </summary>
        private static SqlServerBackupFileType DoParseBackupFileType(this byte[] headerBytes)
        {
            if (headerBytes.StartingIndex(_sqlServerTapeBakFileHeaderIdentifier) == 0)
                return SqlServerBackupFileType.TAPE;

            if (headerBytes.StartingIndex(_sqlServerMssqlBakFileHeaderIdentifier) == 0)
                return SqlServerBackupFileType.MSSQLBAK;

            return SqlServerBackupFileType.UNKNOWN;
        }

        /// <summary>
        /// Brute-force search that returns the first index where y occurs in x, or -1. For a
        /// 10-byte x and a 4-byte y it tries starts 0 through 6. A y longer than x makes the loop
        /// bound zero or less, so nothing is tried.
        /// </summary>
        private static int StartingIndex(this byte[] x, byte[] y)
        {
            int xEndIndex = 1 + x.Length - y.Length;

            for (int i = 0; i < xEndIndex; i++)
                if (IsSubArrayEqual(x, y, i))
                    return i;

            return -1;
        }

        /// <summary>
        /// Compares y.Count bytes of x from start onward; start is a local copy, so advancing it
        /// does not affect the caller, and StartingIndex's loop bound keeps every read in range.
        /// </summary>
        private static bool IsSubArrayEqual(IReadOnlyList<byte> x, IReadOnlyList<byte> y, int start)
        {
            for (int i = 0; i < y.Count; i++)
                if (x[start++] != y[i])
                    return false;

            return true;
        }
    }
}
