// Stand-in part of DCMTK: a DICOM data set and its Part 10 encoding, in managed code. Real: reading files with
// or without the 128-byte preamble in implicit or explicit VR little endian, sequences of defined or undefined
// length, encapsulated (compressed) pixel data kept as it is; writing explicit VR little endian (or the read
// transfer syntax where the pixel data is encapsulated) with the file meta information group; values as text
// or as the binary numbers of their VR; sequences as DCMTK's XML. Not done: explicit VR big endian, deflated
// data, character sets other than Latin-1, decoding compressed pixel data, the full DICOM dictionary.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace UnmanagedDcmtk
{
    public sealed class DcmElement
    {
        public DcmElement(uint tag, string vr, byte[] value)
        {
            Tag = tag;
            VR = vr;
            Value = value;
        }

        public uint Tag { get; }
        public string VR { get; set; }

        /// <summary>The value bytes; for encapsulated pixel data the items up to and with the sequence delimiter.</summary>
        public byte[] Value { get; set; }

        public bool Encapsulated { get; set; }
        public List<DcmDataset> Items { get; } = new List<DcmDataset>();
    }

    public sealed class DcmDataset
    {
        public const string ExplicitLittleEndian = "1.2.840.10008.1.2.1";
        public const string ImplicitLittleEndian = "1.2.840.10008.1.2";
        private const uint Undefined = 0xFFFFFFFF;
        private static readonly Encoding Text = Encoding.GetEncoding(28591);
        private static readonly HashSet<string> LongVRs = new HashSet<string> { "OB", "OD", "OF", "OL", "OV", "OW", "SQ", "SV", "UC", "UN", "UR", "UT", "UV" };
        private static readonly HashSet<string> BinaryVRs = new HashSet<string> { "US", "SS", "UL", "SL", "FL", "FD", "AT" };
        private readonly SortedDictionary<uint, DcmElement> _elements = new SortedDictionary<uint, DcmElement>();

        public IEnumerable<DcmElement> Elements => _elements.Values;

        /// <summary>Whether the bytes read were DICOM: a Part 10 preamble, or a data set that parsed from its start.</summary>
        public bool IsDicom { get; private set; }

        public DcmElement Find(uint tag) => _elements.TryGetValue(tag, out var element) ? element : null;

        public void Remove(uint tag) => _elements.Remove(tag);

        public void Clear()
        {
            _elements.Clear();
            IsDicom = false;
        }

        public DcmElement Put(uint tag, string vr, byte[] value)
        {
            var element = new DcmElement(tag, vr, value);
            _elements[tag] = element;
            return element;
        }

        /// <summary>Stores text under the tag's VR; numbers separated by '\' where that VR is binary.</summary>
        public void PutString(uint tag, string value)
        {
            var vr = DcmDictionary.VR(tag) ?? (value.Length > 64 ? "UT" : "LO");
            if (!BinaryVRs.Contains(vr))
            {
                Put(tag, vr, Text.GetBytes(value));
                return;
            }
            var bytes = new List<byte>();
            foreach (var part in value.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                bytes.AddRange(ToBytes(vr, double.Parse(part, CultureInfo.InvariantCulture)));
            Put(tag, vr, bytes.ToArray());
        }

        /// <summary>Stores a number in the VR that its type names, or as text where the tag's VR is a text one (DS, IS).</summary>
        public void PutNumber(uint tag, string typeVR, double value)
        {
            var vr = DcmDictionary.VR(tag);
            if (vr == "DS" || vr == "IS") Put(tag, vr, Text.GetBytes(value.ToString("R", CultureInfo.InvariantCulture)));
            else Put(tag, typeVR, ToBytes(typeVR, value));
        }

        public void PutEmpty(uint tag) => Put(tag, DcmDictionary.VR(tag) ?? "LO", new byte[0]);

        /// <summary>The value as text: the string of a text VR without its padding, numbers joined by '\' for a
        /// binary VR, null when the tag is absent or holds bytes or items.</summary>
        public string GetString(uint tag)
        {
            var element = Find(tag);
            if (element == null || element.VR == "SQ" || element.Encapsulated) return null;
            if (BinaryVRs.Contains(element.VR))
            {
                var size = element.VR == "FD" ? 8 : element.VR == "US" || element.VR == "SS" ? 2 : 4;
                var values = new List<string>();
                for (var i = 0; i + size <= element.Value.Length; i += size)
                    values.Add(FromBytes(element.VR, element.Value, i));
                return string.Join("\\", values);
            }
            if (element.VR == "OB" || element.VR == "OW" || element.VR == "UN") return null;
            return Text.GetString(element.Value).TrimEnd(' ', '\0');
        }

        /// <summary>An item of a sequence, with the items before it created where <paramref name="create"/> is set.</summary>
        public DcmDataset Item(uint tag, int index, bool create)
        {
            var element = Find(tag);
            if (element == null || element.VR != "SQ")
            {
                if (!create) return null;
                element = Put(tag, "SQ", null);
            }
            while (create && element.Items.Count <= index) element.Items.Add(new DcmDataset());
            return index < element.Items.Count ? element.Items[index] : null;
        }

        /// <summary>The sequence in DCMTK's XML form: sequence, item and element nodes, named by keyword.</summary>
        public string GetSequenceXml(uint tag)
        {
            var element = Find(tag);
            return element == null || element.VR != "SQ" ? null : ToXml(element).ToString();
        }

        private XElement ToXml(DcmElement element)
        {
            var node = new XElement(element.VR == "SQ" ? "sequence" : "element",
                new XAttribute("tag", $"{element.Tag >> 16:x4},{element.Tag & 0xFFFF:x4}"),
                new XAttribute("vr", element.VR),
                new XAttribute("name", DcmDictionary.Keyword(element.Tag) ?? "Unknown Tag & Data"));
            if (element.VR == "SQ")
                foreach (var item in element.Items)
                    node.Add(new XElement("item", item.Elements.Select(item.ToXml)));
            else
                node.Value = GetString(element.Tag) ?? string.Empty;
            return node;
        }

        /// <summary>Reads a file or buffer; data that isn't DICOM leaves the set empty and IsDicom false.</summary>
        public void Read(byte[] data)
        {
            Clear();
            try
            {
                var preamble = data.Length >= 132 && data[128] == 'D' && data[129] == 'I' && data[130] == 'C' && data[131] == 'M';
                var pos = preamble ? 132 : 0;
                var explicitVR = data.Length >= 6 && char.IsUpper((char)data[4]) && char.IsUpper((char)data[5]);
                if (preamble)
                {
                    while (pos + 8 <= data.Length && BitConverter.ToUInt16(data, pos) == 2)
                        pos = ReadElement(data, pos, true);
                    explicitVR = GetString(DcmDictionary.Tag(2, 0x10)) != ImplicitLittleEndian;
                }
                else if (data.Length < 8 || BitConverter.ToUInt16(data, 0) > 0x0008 || BitConverter.ToUInt16(data, 0) == 0)
                    return;
                ReadSet(this, data, pos, data.Length, explicitVR);
                IsDicom = preamble || _elements.Count > 0;
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                IsDicom = false;
            }
        }

        /// <summary>Reads elements into <paramref name="set"/> up to <paramref name="end"/> or an item delimiter; returns the position after.</summary>
        private static int ReadSet(DcmDataset set, byte[] data, int pos, int end, bool explicitVR)
        {
            while (pos + 8 <= end)
            {
                if (BitConverter.ToUInt16(data, pos) == 0xFFFE)
                    return pos + 8;
                pos = set.ReadElement(data, pos, explicitVR);
            }
            return pos;
        }

        private int ReadElement(byte[] data, int pos, bool explicitVR)
        {
            var tag = (uint)BitConverter.ToUInt16(data, pos) << 16 | BitConverter.ToUInt16(data, pos + 2);
            string vr;
            uint length;
            if (explicitVR)
            {
                vr = Encoding.ASCII.GetString(data, pos + 4, 2);
                if (LongVRs.Contains(vr))
                {
                    length = BitConverter.ToUInt32(data, pos + 8);
                    pos += 12;
                }
                else
                {
                    length = BitConverter.ToUInt16(data, pos + 6);
                    pos += 8;
                }
            }
            else
            {
                length = BitConverter.ToUInt32(data, pos + 4);
                pos += 8;
                vr = DcmDictionary.VR(tag) ?? "UN";
                if (vr != "SQ" && length != Undefined && length >= 8 && BitConverter.ToUInt32(data, pos) == 0xE000FFFE) vr = "SQ";
            }
            if (tag == 0x7FE00010 && length == Undefined)
            {
                var start = pos;
                while (BitConverter.ToUInt32(data, pos) != 0xE0DDFFFE) pos += 8 + (int)BitConverter.ToUInt32(data, pos + 4);
                pos += 8;
                Put(tag, vr, data.Skip(start).Take(pos - start).ToArray()).Encapsulated = true;
                return pos;
            }
            if (vr == "SQ" || length == Undefined)
            {
                var sequence = Put(tag, "SQ", null);
                var itemsExplicit = explicitVR && vr != "UN";
                var end = length == Undefined ? data.Length : pos + (int)length;
                while (pos + 8 <= end)
                {
                    var itemTag = BitConverter.ToUInt32(data, pos);
                    var itemLength = BitConverter.ToUInt32(data, pos + 4);
                    pos += 8;
                    if (itemTag == 0xE0DDFFFE) break;
                    var item = new DcmDataset();
                    sequence.Items.Add(item);
                    pos = itemLength == Undefined
                        ? ReadSet(item, data, pos, data.Length, itemsExplicit)
                        : ReadSet(item, data, pos, pos + (int)itemLength, itemsExplicit);
                }
                return pos;
            }
            if (pos + length > data.Length) throw new ArgumentException("A DICOM value runs past the end of the data");
            Put(tag, vr, data.Skip(pos).Take((int)length).ToArray());
            return pos + (int)length;
        }

        /// <summary>Encodes the set as a Part 10 file: preamble, file meta information, then the elements that
        /// <paramref name="include"/> lets through.</summary>
        public byte[] Write(Func<DcmElement, bool> include)
        {
            var syntax = GetString(DcmDictionary.Tag(2, 0x10));
            var encapsulated = Find(0x7FE00010)?.Encapsulated == true;
            if (!encapsulated || syntax == null) syntax = ExplicitLittleEndian;
            var body = new MemoryStream();
            foreach (var element in Elements.Where(e => e.Tag >> 16 != 2 && include(e)))
                WriteElement(body, element);

            var meta = new DcmDataset();
            meta.Put(DcmDictionary.Tag(2, 1), "OB", new byte[] { 0, 1 });
            meta.PutString(DcmDictionary.Tag(2, 2), GetString(DcmDictionary.Tag(8, 0x16)) ?? GetString(DcmDictionary.Tag(2, 2)) ?? "1.2.840.10008.5.1.4.1.1.7");
            // A new instance UID is kept, so that the lengths and the bytes of later writes agree.
            if (GetString(DcmDictionary.Tag(8, 0x18)) == null && GetString(DcmDictionary.Tag(2, 3)) == null) PutString(DcmDictionary.Tag(2, 3), NewUid());
            meta.PutString(DcmDictionary.Tag(2, 3), GetString(DcmDictionary.Tag(8, 0x18)) ?? GetString(DcmDictionary.Tag(2, 3)));
            meta.PutString(DcmDictionary.Tag(2, 0x10), syntax);
            meta.PutString(DcmDictionary.Tag(2, 0x12), GetString(DcmDictionary.Tag(2, 0x12)) ?? "2.25.166054093853227431402476153744227310081");
            meta.PutString(DcmDictionary.Tag(2, 0x13), GetString(DcmDictionary.Tag(2, 0x13)) ?? "DCMTK_STANDIN");
            var group = new MemoryStream();
            foreach (var element in meta.Elements) WriteElement(group, element);

            var file = new MemoryStream();
            file.Write(new byte[128], 0, 128);
            file.Write(Encoding.ASCII.GetBytes("DICM"), 0, 4);
            WriteElement(file, new DcmElement(DcmDictionary.Tag(2, 0), "UL", BitConverter.GetBytes((uint)group.Length)));
            group.WriteTo(file);
            body.WriteTo(file);
            return file.ToArray();
        }

        private static void WriteElement(Stream stream, DcmElement element)
        {
            byte[] value;
            if (element.VR == "SQ")
            {
                var items = new MemoryStream();
                foreach (var item in element.Items)
                {
                    var content = new MemoryStream();
                    foreach (var child in item.Elements) WriteElement(content, child);
                    items.Write(BitConverter.GetBytes(0xE000FFFE), 0, 4);
                    items.Write(BitConverter.GetBytes((uint)content.Length), 0, 4);
                    content.WriteTo(items);
                }
                value = items.ToArray();
            }
            else if (element.Value.Length % 2 == 1)
            {
                value = new byte[element.Value.Length + 1];
                Array.Copy(element.Value, value, element.Value.Length);
                if (element.VR != "UI" && element.VR != "OB" && element.VR != "UN") value[value.Length - 1] = (byte)' ';
            }
            else value = element.Value;

            stream.Write(BitConverter.GetBytes((ushort)(element.Tag >> 16)), 0, 2);
            stream.Write(BitConverter.GetBytes((ushort)element.Tag), 0, 2);
            stream.Write(Encoding.ASCII.GetBytes(element.VR), 0, 2);
            if (LongVRs.Contains(element.VR))
            {
                stream.Write(new byte[2], 0, 2);
                stream.Write(BitConverter.GetBytes(element.Encapsulated ? Undefined : (uint)value.Length), 0, 4);
            }
            else
            {
                if (value.Length > ushort.MaxValue) throw new InvalidOperationException("The value is too long for VR " + element.VR);
                stream.Write(BitConverter.GetBytes((ushort)value.Length), 0, 2);
            }
            stream.Write(value, 0, value.Length);
        }

        /// <summary>A UID under the 2.25 root, made from a new UUID.</summary>
        public static string NewUid() =>
            "2.25." + new System.Numerics.BigInteger(Guid.NewGuid().ToByteArray().Concat(new byte[] { 0 }).ToArray());

        private static byte[] ToBytes(string vr, double value)
        {
            switch (vr)
            {
                case "US": return BitConverter.GetBytes((ushort)value);
                case "SS": return BitConverter.GetBytes((short)value);
                case "UL": return BitConverter.GetBytes((uint)value);
                case "SL": return BitConverter.GetBytes((int)value);
                case "FL": return BitConverter.GetBytes((float)value);
                case "AT": return BitConverter.GetBytes((uint)value);
                default: return BitConverter.GetBytes(value);
            }
        }

        private static string FromBytes(string vr, byte[] b, int i)
        {
            switch (vr)
            {
                case "US": return BitConverter.ToUInt16(b, i).ToString(CultureInfo.InvariantCulture);
                case "SS": return BitConverter.ToInt16(b, i).ToString(CultureInfo.InvariantCulture);
                case "UL": return BitConverter.ToUInt32(b, i).ToString(CultureInfo.InvariantCulture);
                case "SL": return BitConverter.ToInt32(b, i).ToString(CultureInfo.InvariantCulture);
                case "FL": return BitConverter.ToSingle(b, i).ToString("R", CultureInfo.InvariantCulture);
                case "AT": return $"({BitConverter.ToUInt16(b, i):x4},{BitConverter.ToUInt16(b, i + 2):x4})";
                default: return BitConverter.ToDouble(b, i).ToString("R", CultureInfo.InvariantCulture);
            }
        }
    }
}
