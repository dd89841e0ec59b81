// Stand-in for ManagedDcmtkWrapper2's ThirdPartyReader over DCMTK: describes the image series among DICOM files
// from other makers as volumes and loads their voxels. Real: files are grouped by series, the slices of a series
// ordered along the slice normal (by Image Position/Orientation, else by Instance Number, else by path); the
// slice spacing is the distance between the first two positions, else Slice Thickness; a multi-frame file is a
// series of its own. Not done: series with compressed pixel data, which are left out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnmanagedDcmtk;

namespace ManagedDcmtkWrapper2
{
    public class MediaDescription
    {
        public string Filepath { get; set; }
        public string[] orderedSlicePaths;
        public string PatientName { get; set; }
        public string PatientBirthdate { get; set; }
        public string PatientBirthtime { get; set; }
        public string AcquisitionDateTime { get; set; }
        public string AcquisitionDate { get; set; }
        public string AcquisitionTime { get; set; }
        public int VoxelCountX { get; set; }
        public int VoxelCountY { get; set; }
        public int VoxelCountZ { get; set; }
        public int BitsPerVoxel { get; set; }
        public int DataBitsPerVoxel { get; set; }
        public double[] PixelSpacing { get; set; }
        public double[] ImagerPixelSpacing { get; set; }
        public double? SliceThickness { get; set; }

        /// <summary>The pixel bytes of the slice in the middle of the series.</summary>
        public byte[] MiddleSlice { get; set; }
    }

    public class ThirdPartyReader
    {
        private sealed class Slice
        {
            public string Path;
            public DcmDataset Set;
            public double[] Position;
            public double[] Orientation;
            public string Text(ushort group, ushort element) => Set.GetString(DcmDictionary.Tag(group, element));
            public int Number(ushort group, ushort element) => int.TryParse(Text(group, element), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
        }

        public List<MediaDescription> GetMediaDescription(string[] paths)
        {
            var slices = new List<Slice>();
            foreach (var path in paths.Where(File.Exists))
            {
                var set = new DcmDataset();
                set.Read(File.ReadAllBytes(path));
                var pixels = set.Find(0x7FE00010);
                if (!set.IsDicom || pixels == null || pixels.Encapsulated) continue;
                var slice = new Slice { Path = path, Set = set };
                slice.Position = Numbers(slice.Text(0x0020, 0x0032), 3);
                slice.Orientation = Numbers(slice.Text(0x0020, 0x0037), 6);
                if (slice.Number(0x0028, 0x0010) > 0 && slice.Number(0x0028, 0x0011) > 0) slices.Add(slice);
            }
            var series = slices.GroupBy(s => s.Number(0x0028, 0x0008) > 1 ? s.Path : s.Text(0x0020, 0x000E) ?? s.Path);
            return series.Select(group => Describe(Order(group.ToList()))).ToList();
        }

        /// <summary>The pixel bytes of the slices in turn, <paramref name="bytesPerSlice"/> for each slice or frame.</summary>
        public byte[] LoadVolume(string[] orderedSlicePaths, int bytesPerSlice)
        {
            var volume = new MemoryStream();
            foreach (var path in orderedSlicePaths)
            {
                var set = new DcmDataset();
                set.Read(File.ReadAllBytes(path));
                var frames = Math.Max(1, int.TryParse(set.GetString(DcmDictionary.Tag(0x0028, 0x0008)), out var n) ? n : 1);
                var pixels = set.Find(0x7FE00010)?.Value ?? new byte[0];
                var slices = new byte[(long)frames * bytesPerSlice];
                Array.Copy(pixels, slices, Math.Min(pixels.Length, slices.Length));
                volume.Write(slices, 0, slices.Length);
            }
            return volume.ToArray();
        }

        private static List<Slice> Order(List<Slice> slices)
        {
            var first = slices[0];
            if (slices.All(s => s.Position != null) && first.Orientation != null)
            {
                var o = first.Orientation;
                double[] normal = { o[1] * o[5] - o[2] * o[4], o[2] * o[3] - o[0] * o[5], o[0] * o[4] - o[1] * o[3] };
                return slices.OrderBy(s => s.Position[0] * normal[0] + s.Position[1] * normal[1] + s.Position[2] * normal[2]).ToList();
            }
            return slices.OrderBy(s => s.Number(0x0020, 0x0013)).ThenBy(s => s.Path, StringComparer.Ordinal).ToList();
        }

        private static MediaDescription Describe(List<Slice> slices)
        {
            var first = slices[0];
            var frames = Math.Max(1, first.Number(0x0028, 0x0008));
            var count = frames > 1 ? frames : slices.Count;
            var bytesPerVoxel = (first.Number(0x0028, 0x0100) + 7) / 8;
            var sliceBytes = first.Number(0x0028, 0x0010) * first.Number(0x0028, 0x0011) * bytesPerVoxel;
            var middle = new byte[sliceBytes];
            var source = frames > 1 ? first : slices[slices.Count / 2];
            var pixels = source.Set.Find(0x7FE00010).Value;
            var from = frames > 1 ? (long)(frames / 2) * sliceBytes : 0;
            if (from < pixels.Length) Array.Copy(pixels, from, middle, 0, Math.Min(sliceBytes, pixels.Length - from));

            double? spacing = null;
            if (slices.Count > 1 && slices[0].Position != null && slices[1].Position != null)
                spacing = Math.Sqrt(Enumerable.Range(0, 3).Sum(i => Math.Pow(slices[1].Position[i] - slices[0].Position[i], 2)));
            if (spacing == null || spacing == 0) spacing = Numbers(first.Text(0x0018, 0x0050), 1)?[0];

            return new MediaDescription
            {
                Filepath = first.Path,
                orderedSlicePaths = slices.Select(s => s.Path).ToArray(),
                PatientName = first.Text(0x0010, 0x0010),
                PatientBirthdate = first.Text(0x0010, 0x0030),
                PatientBirthtime = first.Text(0x0010, 0x0032),
                AcquisitionDateTime = first.Text(0x0008, 0x002A),
                AcquisitionDate = first.Text(0x0008, 0x0022),
                AcquisitionTime = first.Text(0x0008, 0x0032),
                VoxelCountX = first.Number(0x0028, 0x0011),
                VoxelCountY = first.Number(0x0028, 0x0010),
                VoxelCountZ = count,
                BitsPerVoxel = first.Number(0x0028, 0x0100),
                DataBitsPerVoxel = first.Number(0x0028, 0x0101),
                PixelSpacing = Numbers(first.Text(0x0028, 0x0030), 2),
                ImagerPixelSpacing = Numbers(first.Text(0x0018, 0x1164), 2),
                SliceThickness = spacing,
                MiddleSlice = middle
            };
        }

        /// <summary>The numbers of a multi-valued decimal string, or null unless there are exactly <paramref name="count"/>.</summary>
        private static double[] Numbers(string text, int count)
        {
            var parts = text?.Split('\\');
            if (parts == null || parts.Length != count) return null;
            var values = new double[count];
            for (var i = 0; i < count; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])) return null;
            return values;
        }
    }
}
