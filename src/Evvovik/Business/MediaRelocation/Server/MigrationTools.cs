namespace Evvovik.Business.MediaRelocation.Server
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Media migration structures and tools
    /// </summary>
    public static class MigrationTools
    {
        /// <summary>
        /// Loads the into memory stream.
        /// </summary>
        /// <param name="inputStream">
        /// The input stream.
        /// </param>
        /// <returns>A memory stream.</returns>
        internal static MemoryStream LoadIntoMemoryStream(this Stream inputStream)
        {
            // The whole input is copied in 32 KB chunks, so memory use grows with the stream
            // length; the buffer starts at one chunk and grows as needed.
            var chunkSize = 32 * 1024;
            var inputBuf = new byte[chunkSize];
            var memorystream = new MemoryStream(chunkSize);
            int bytesRead;

            // Read may return fewer bytes than requested, so only bytesRead bytes are written each
            // pass; the loop ends only when Read returns 0 at end of stream.
            while ((bytesRead = inputStream.Read(inputBuf, 0, inputBuf.Length)) > 0)
            {
                memorystream.Write(inputBuf, 0, bytesRead);
            }

            // The position is reset so the caller reads from the start; an empty input yields an
            // empty stream at position 0.
            memorystream.Position = 0;
            return memorystream;
        }

        /// <summary>
        /// Converts the structure into a struct of given type with a specific offset.
        /// </summary>
        /// <typeparam name="TStruct">
        /// Type of struct to fill.
        /// </typeparam>
        /// <param name="buffer">
        /// The buffer.
        /// </param>
        /// <param name="position">
        /// The position.
        /// </param>
        /// <returns>Struct filled with values from the buffer.</returns>
        internal static TStruct PtrToStructure<TStruct>(byte[] buffer, int position)
        {
            // The caller must ensure position plus the size of TStruct stays within the buffer,
            // since nothing here checks the bounds. With Pack = 1 and no padding, MacroHead spans
            // 7 + 2 + 2 + 15 + 2 = 28 bytes and MacroItem spans 2 + 32 + 4 + 4 = 42 bytes.
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return (TStruct)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(buffer, position), typeof(TStruct));
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Struct representing a media header
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MacroHead
        {
            /// <summary>
            /// ASCII version string of file.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string SzVersion;

            /// <summary>
            /// Media amount in file.
            /// </summary>
            public ushort CuwMakros;

            /// <summary>
            /// Last valid MediaID.
            /// </summary>
            public ushort UwLastMakroID;

            /// <summary>
            /// Reserved
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string RgchReserved;

            /// <summary>
            /// This will be 0x00,0x00 hex in Version 3.0 and is why it is actually larger.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public string RgchHeadEnd;
        }

        /// <summary>
        /// Struct to interpret a media item
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MacroItem
        {
            /// <summary>
            /// Image ID.
            /// </summary>
            public ushort UwMakroID;

            /// <summary>
            /// Media Title.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string SzTitle;

            /// <summary>
            /// Offset to actual media content.
            /// </summary>
            public uint UdwOffset;

            /// <summary>
            /// Lenght of the media content in bytes.
            /// </summary>
            public uint UdwLen;
        }

        /// <summary>
        /// Struct to interpret a media position
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MacroPosition
        {
            /// <summary>
            /// Offset to actual content from the beginning of the file.
            /// </summary>
            public uint MacroPos;
        }

        /// <summary>
        /// Struct to interpret a tiff header
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TiffHeader
        {
            /// <summary>
            /// Shows the endianess of the file.
            /// </summary>
            public ushort UwByteorder;

            /// <summary>
            /// TIFF-version number that shows the specific version of the tiff file.
            /// </summary>
            public ushort UwVersion;

            /// <summary>
            /// Pointer to the fisrt ImageFileDirectory.
            /// </summary>
            public uint UdwIFDOffset;
        }

        /// <summary>
        /// Struct to interpret a the tag header of a tiff file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TiffIFD
        {
            /// <summary>
            /// Number of tags within the IFD.
            /// </summary>
            public ushort CuwTags;
        }

        /// <summary>
        /// Struct to interpret a tiff tag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TiffTag
        {
            /// <summary>
            /// Identifies the recorded parameter
            /// </summary>
            public ushort Identifier;

            /// <summary>
            /// The parameter's data type. Four types are currently defined: 
            /// BYTE (8-bit unsigned integer), ASCII (8-bit byte that contains a 7-bit ASCII code; the last byte must be NUL), 
            /// SHORT (16-bit unsigned integer) and LONG (32-bit unsigned integer).
            /// </summary>
            public ushort Type;

            /// <summary>
            /// The number of values, Count of the indicated Type.
            /// </summary>
            public uint Count;

            /// <summary>
            /// The value offset, the file offset (in bytes) of the Value for the field. 
            /// The Value is expected to begin on a word boundary; the corresponding Value Offset will thus be an even number. 
            /// This file offset may point anywhere in the file, even after the image data.
            /// </summary>
            public uint Offset;
        }
    }
}
