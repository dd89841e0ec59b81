// Stand-in for FreeImage.NET's metadata classes (FreeImageAPI.Metadata): a bitmap's tags, grouped by model.
// Real: a TIFF file's tags read into the FIMD_EXIF_MAIN model and written back when the bitmap is saved as TIFF,
// each tag's value typed by its TIFF field type. Other models (EXIF sub-IFDs, IPTC, XMP) are not read.
using System;
using System.Collections.Generic;
using System.Text;

namespace FreeImageAPI.Metadata
{
    public class ImageMetadata
    {
        public List<MetadataModel> List { get; } = new List<MetadataModel>();

        /// <summary>Adds the tag to its model, replacing a tag of the same key there.</summary>
        public bool AddTag(MetadataTag tag)
        {
            if (tag == null || tag.Key == null) return false;
            var model = List.Find(m => m.Model == tag.Model);
            if (model == null) List.Add(model = new MetadataModel(tag.Model));
            model.List.RemoveAll(t => t.Key == tag.Key);
            model.List.Add(tag);
            return true;
        }

        internal IEnumerable<MetadataTag> Tags(FREE_IMAGE_MDMODEL model)
        {
            var found = List.Find(m => m.Model == model);
            return found == null ? new MetadataTag[0] : found.List.ToArray();
        }
    }

    public class MetadataModel
    {
        public MetadataModel(FREE_IMAGE_MDMODEL model) { Model = model; }
        public FREE_IMAGE_MDMODEL Model { get; }
        public List<MetadataTag> List { get; } = new List<MetadataTag>();
    }

    public class MetadataTag
    {
        /// <summary>Copies a tag built with FreeImage.CreateTag and the SetTag* calls.</summary>
        public MetadataTag(FITAG tag, FREE_IMAGE_MDMODEL model)
            : this(model, tag.Data.ID, tag.Data.Key, tag.Data.Type, tag.Data.Count, tag.Data.Value ?? new byte[0])
        {
        }

        /// <summary>A tag from its little-endian value bytes.</summary>
        internal MetadataTag(FREE_IMAGE_MDMODEL model, ushort id, string key, FREE_IMAGE_MDTYPE type, uint count, byte[] bytes)
        {
            Model = model;
            ID = id;
            Key = key;
            Type = type;
            Count = count;
            Bytes = bytes;
            Value = ToValue(type, bytes);
        }

        public FREE_IMAGE_MDMODEL Model { get; }
        public ushort ID { get; }
        public string Key { get; }
        public FREE_IMAGE_MDTYPE Type { get; }
        public uint Count { get; }

        /// <summary>Bytes of the value; an ASCII value counts its closing zero.</summary>
        public uint Length => (uint)Bytes.Length;

        /// <summary>An array of the field type's values (byte[], ushort[], FIURational[] ...); ASCII gives a string.</summary>
        public object Value { get; }

        internal byte[] Bytes { get; }

        private static object ToValue(FREE_IMAGE_MDTYPE type, byte[] b)
        {
            switch (type)
            {
                case FREE_IMAGE_MDTYPE.FIDT_ASCII:
                    var text = Encoding.Default.GetString(b);
                    var end = text.IndexOf('\0');
                    return end < 0 ? text : text.Substring(0, end);
                case FREE_IMAGE_MDTYPE.FIDT_SBYTE:
                    return Array.ConvertAll(b, x => (char)(sbyte)x);
                case FREE_IMAGE_MDTYPE.FIDT_SHORT:
                    return Read(b, 2, i => BitConverter.ToUInt16(b, i));
                case FREE_IMAGE_MDTYPE.FIDT_SSHORT:
                    return Read(b, 2, i => BitConverter.ToInt16(b, i));
                case FREE_IMAGE_MDTYPE.FIDT_LONG:
                    return Read(b, 4, i => BitConverter.ToUInt32(b, i));
                case FREE_IMAGE_MDTYPE.FIDT_SLONG:
                    return Read(b, 4, i => BitConverter.ToInt32(b, i));
                case FREE_IMAGE_MDTYPE.FIDT_RATIONAL:
                    return Read(b, 8, i => new FIURational(BitConverter.ToUInt32(b, i), BitConverter.ToUInt32(b, i + 4)));
                case FREE_IMAGE_MDTYPE.FIDT_SRATIONAL:
                    return Read(b, 8, i => new FIRational(BitConverter.ToInt32(b, i), BitConverter.ToInt32(b, i + 4)));
                case FREE_IMAGE_MDTYPE.FIDT_FLOAT:
                    return Read(b, 4, i => BitConverter.ToSingle(b, i));
                case FREE_IMAGE_MDTYPE.FIDT_DOUBLE:
                    return Read(b, 8, i => BitConverter.ToDouble(b, i));
                default:
                    return (byte[])b.Clone();
            }
        }

        private static T[] Read<T>(byte[] b, int size, Func<int, T> at)
        {
            var result = new T[b.Length / size];
            for (var i = 0; i < result.Length; i++) result[i] = at(i * size);
            return result;
        }
    }
}
