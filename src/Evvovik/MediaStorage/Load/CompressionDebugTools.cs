/*
 * Debug helper that copies a media stream into memory and writes the same bytes to a dump file in
 * a fixed local folder. The file is named after the record's Guid and Name.
 */
using VelnoLin.Data.Dto;
using System.IO;
using System.IO.Compression;

namespace Evvovik.MediaStorage.Load
{
    public static class CompressionDebugTools
    {
        public static MemoryStream DecompressAndDump(MediaBaseDto mediaBaseDto, bool isCompressed, Stream serverStream)
        {
            // When compressed, the raw bytes are dumped first with the "compressed" suffix and
            // then read through GZip; the decompressed bytes are dumped a second time.
            Stream decompressedServerStream = isCompressed ? new GZipStream(LoadStreamAndDump(mediaBaseDto, serverStream, "compressed"), CompressionMode.Decompress) : serverStream;
            return LoadStreamAndDump(mediaBaseDto, decompressedServerStream, "decompressedData");
        }

        public static MemoryStream LoadStreamAndDump(MediaBaseDto mediaBaseDto, Stream inStream, string extension)
        {
            var tempWriteStream = new MemoryStream();
            // Position is reset after the copy so the dump starts at the first byte.
            inStream.CopyTo(tempWriteStream);
            tempWriteStream.Position = 0;


            // FileMode.Create overwrites an earlier dump of the same record and suffix.
            var dumpFile = File.Open($@"c:\temp\{mediaBaseDto.Guid}-{mediaBaseDto.Name}.{extension}", FileMode.Create, FileAccess.ReadWrite);

            tempWriteStream.CopyTo(dumpFile);
            dumpFile.Close();

            // Reset again so the caller reads the returned stream from the start.
            tempWriteStream.Position = 0;

            return tempWriteStream;
        }
    }
}
