// Stand-in for ManagedDcmtkWrapper2's StreamedDcmReader: a read-only stream over the pixel data of a DICOM file,
// read from the file as it goes, so that a large volume is never held in memory whole. Real: files with or
// without preamble, implicit or explicit VR little endian, sequences of any length before the pixel data.
// Not done: compressed (encapsulated) pixel data, which it refuses.
using System;
using System.IO;
using System.Text;

namespace ManagedDcmtkWrapper2
{
    public class StreamedDcmReader : Stream
    {
        private const uint Undefined = 0xFFFFFFFF;
        private readonly FileStream _file;
        private readonly long _start;
        private readonly long _length;
        private long _position;

        public StreamedDcmReader(string path)
        {
            _file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                var reader = new BinaryReader(_file);
                var preamble = _file.Length >= 132 && Encoding.ASCII.GetString(Read(reader, 128, 4)) == "DICM";
                var explicitVR = preamble || IsExplicit(reader, 0);
                _file.Position = preamble ? 132 : 0;
                while (true)
                {
                    var tag = reader.ReadUInt32();
                    var vrExplicit = (ushort)tag == 2 || explicitVR;
                    var length = ReadLength(reader, vrExplicit, out var vr);
                    if (tag == 0x00107FE0)
                    {
                        if (length == Undefined) throw new NotSupportedException("Compressed DICOM pixel data cannot be streamed: " + path);
                        _start = _file.Position;
                        _length = Math.Min(length, _file.Length - _start);
                        return;
                    }
                    if (tag == 0x00100002)
                    {
                        var syntax = Encoding.ASCII.GetString(reader.ReadBytes((int)length)).TrimEnd('\0', ' ');
                        explicitVR = syntax != "1.2.840.10008.1.2";
                        continue;
                    }
                    Skip(reader, length, vrExplicit && vr != "UN");
                }
            }
            catch (EndOfStreamException)
            {
                _file.Dispose();
                throw new InvalidDataException("The DICOM file holds no pixel data: " + path);
            }
            catch
            {
                _file.Dispose();
                throw;
            }
        }

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => false;
        public override long Length => _length;

        public override long Position
        {
            get => _position;
            set => _position = Math.Max(0, Math.Min(_length, value));
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            count = (int)Math.Min(count, _length - _position);
            if (count <= 0) return 0;
            _file.Position = _start + _position;
            var read = _file.Read(buffer, offset, count);
            _position += read;
            return read;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            Position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? _position + offset : _length + offset;
            return _position;
        }

        public override void Flush() { }
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _file.Dispose();
            base.Dispose(disposing);
        }

        private static byte[] Read(BinaryReader reader, long at, int count)
        {
            reader.BaseStream.Position = at;
            return reader.ReadBytes(count);
        }

        /// <summary>A data set without meta information is explicit where a VR of two capitals follows its first tag.</summary>
        private static bool IsExplicit(BinaryReader reader, long at)
        {
            var vr = Read(reader, at + 4, 2);
            return vr.Length == 2 && char.IsUpper((char)vr[0]) && char.IsUpper((char)vr[1]);
        }

        private static uint ReadLength(BinaryReader reader, bool explicitVR, out string vr)
        {
            if (!explicitVR)
            {
                vr = null;
                return reader.ReadUInt32();
            }
            vr = Encoding.ASCII.GetString(reader.ReadBytes(2));
            if ("OB OD OF OL OV OW SQ SV UC UN UR UT UV".Contains(vr))
            {
                reader.ReadUInt16();
                return reader.ReadUInt32();
            }
            return reader.ReadUInt16();
        }

        /// <summary>Skips a value; one of undefined length is a sequence of items up to its delimiter.</summary>
        private static void Skip(BinaryReader reader, uint length, bool explicitVR)
        {
            if (length != Undefined)
            {
                reader.BaseStream.Position += length;
                return;
            }
            while (true)
            {
                var item = reader.ReadUInt32();
                var itemLength = reader.ReadUInt32();
                if (item == 0xE0DDFFFE) return;
                if (itemLength != Undefined)
                {
                    reader.BaseStream.Position += itemLength;
                    continue;
                }
                while (true)
                {
                    var tag = reader.ReadUInt32();
                    if (tag == 0xE00DFFFE)
                    {
                        reader.ReadUInt32();
                        break;
                    }
                    var elementLength = ReadLength(reader, explicitVR, out var vr);
                    Skip(reader, elementLength, explicitVR && vr != "UN");
                }
            }
        }
    }
}
