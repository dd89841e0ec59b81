/*
 * Opens an existing file for reading and writing so its lines can be read, changed and written
 * back in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Evvovik.Galdedor.SlidaCore.Extensions;

namespace Evvovik.Galdedor.SlidaCore.FileHandling
{
    public class BinaryFileOverwriter : BinaryFileHandler
    {
        public BinaryFileOverwriter(String fullFileNameName, Encoding encoding, Int32 maxOpenTries)
            : base(fullFileNameName, encoding, maxOpenTries)
        {
        }

        protected override FileStream OpenFileExclusive()
        {
            // FileMode.Open relies on the base constructor having created the file already.
            return File.Open(fullFileName, FileMode.Open, FileAccess.ReadWrite);
        }

        /// <summary>
        /// Reads the whole file from the current position, which is zero right after opening. It
        /// splits the bytes on the encoding's newline bytes and keeps each newline. Concatenating
        /// the returned lines reproduces the file, with an unterminated last line kept as it is. A
        /// file shorter than the newline sequence yields an empty list.
        /// </summary>
        public List<Byte[]> ReadByteLines()
        {
            List<Byte[]> fileDataLines;
            using (var reader = new BinaryReader(fileStream, encoding, leaveOpen: true))
            {
                var length = new FileInfo(fullFileName).Length;
                fileDataLines = reader.ReadBytes((Int32)length).Split(encoding.GetBytes(Environment.NewLine), ArrayExtensions.ArraySplitOptions.PreserveDelimiter);
            }
            return fileDataLines;
        }

        public void OverWriteByteLines(List<Byte[]> byteLines)
        {
            if (byteLines == null)
            {
                throw new ArgumentNullException("byteLines");
            }
            // Rewinding and truncating before writing removes the old content, so a shorter new
            // content leaves no leftover bytes.
            fileStream.Position = 0;
            fileStream.SetLength(0);
            using (var writer = new BinaryWriter(fileStream, encoding, leaveOpen: true))
            {
                foreach (var line in byteLines)
                {
                    writer.Write(line);
                }
            }
        }
    }
}
