/*
 * Opens the file for writing at its end and writes byte arrays after the existing content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Evvovik.Galdedor.SlidaCore.Extensions;

namespace Evvovik.Galdedor.SlidaCore.FileHandling
{
    public class BinaryFileAppender : BinaryFileHandler
    {
        public BinaryFileAppender(String fullFileNameName, Encoding encoding, Int32 maxOpenTries)
            : base(fullFileNameName, encoding, maxOpenTries)
        {
        }

        protected override FileStream OpenFileExclusive()
        {
            // Append mode puts the stream position at the end of the file. File.Open with this
            // overload shares nothing, so other openers fail while the handle is held.
            return File.Open(fullFileName, FileMode.Append, FileAccess.Write);
        }

        /// <summary>
        /// Each array is written as raw bytes with no length prefix. leaveOpen keeps the handler's
        /// stream usable for further writes.
        /// </summary>
        public void AppendByteList(List<Byte[]> byteList)
        {
            using (var writer = new BinaryWriter(fileStream, encoding, leaveOpen: true))
            {
                byteList.ForEach(writer.Write);
                writer.Flush();
                writer.Close();
            }
        }
    }
}
