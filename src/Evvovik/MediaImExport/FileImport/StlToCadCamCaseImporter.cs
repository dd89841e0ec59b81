using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// Imports an STL file (binary or ASCII) as a CAD/CAM case that holds one surface with the file's mesh; shared
    /// corner points become one vertex.
    /// </summary>
    public class StlToCadCamCaseImporter : IStlToCadCamCaseImporter
    {
        private const int BinaryHeaderSize = 80;
        private const int BinaryTriangleSize = 50;

        public List<string> GetSupportedFileExtensions()
        {
            return new List<string> { ".stl" };
        }

        public IMediaInfoSource GatherMedia(IStreamProvider streamProvider)
        {
            byte[] data;
            using (var stream = streamProvider.ProvideStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                data = memory.ToArray();
            }

            if (ReadMesh(data) == null)
            {
                return null;
            }

            var mediaInfo = new MediaInfo(
                (IMediaFactory factory, Func<IProgressSequence> progressSequenceFactory, INewMediaBaseModel parent) => ImportFactory(data, factory),
                streamProvider.Filepath,
                DescriptorLogicalNames.CADCAM_CadCamCase,
                creationDate: null,
                calculatedMemorySize: data.LongLength,
                importHash: HashingAlgorithm.ComputeHash(data, HashingAlgorithm.HashAlgorithmType.Md5),
                previewImageInfo: null,
                patientInfo: null);
            return new SingleMediaInfoSource(mediaInfo);
        }

        private static MediaLoadResult ImportFactory(byte[] data, IMediaFactory mediaFactory)
        {
            var mesh = ReadMesh(data);

            var meshModel = mediaFactory.CreateMediaModel<IMeshModel>(DescriptorLogicalNames.Mesh_Intraoral);
            meshModel.Import(mesh.Item1, mesh.Item2);

            var surface = mediaFactory.CreateMediaModel<ISurfaceModel>(DescriptorLogicalNames.CADCAM_Surface);
            surface.AddChild(meshModel);

            var cadCamCase = mediaFactory.CreateMediaModel<ICadCamCaseModel>(DescriptorLogicalNames.CADCAM_CadCamCase);
            cadCamCase.IsInitial = true;
            cadCamCase.LoadSurfaces(new List<ISurfaceModel> { surface }, 1.0);
            return new MediaLoadResult(cadCamCase);
        }

        /// <summary>The triangles and vertices of the file, or <c>null</c> when it holds no STL mesh.</summary>
        private static Tuple<IList<Triangle>, IList<Vertex>> ReadMesh(byte[] data)
        {
            var corners = IsBinary(data) ? ReadBinaryCorners(data) : ReadAsciiCorners(data);
            if (corners == null || corners.Count == 0 || corners.Count % 3 != 0)
            {
                return null;
            }

            var vertices = new List<Vertex>();
            var indices = new Dictionary<Vector3D, int>();
            var triangles = new List<Triangle>();
            var corner = new int[3];
            for (int i = 0; i < corners.Count; i++)
            {
                if (!indices.TryGetValue(corners[i], out int index))
                {
                    index = vertices.Count;
                    indices.Add(corners[i], index);
                    vertices.Add(new Vertex { Position = corners[i] });
                }

                corner[i % 3] = index;
                if (i % 3 == 2)
                {
                    triangles.Add(new Triangle(corner[0], corner[1], corner[2]));
                }
            }

            return Tuple.Create<IList<Triangle>, IList<Vertex>>(triangles, vertices);
        }

        /// <summary>A binary file is exactly its 80-byte header, the triangle count and 50 bytes a triangle long.</summary>
        private static bool IsBinary(byte[] data)
        {
            if (data.Length < BinaryHeaderSize + 4)
            {
                return false;
            }

            long count = BitConverter.ToUInt32(data, BinaryHeaderSize);
            return data.LongLength == BinaryHeaderSize + 4 + count * BinaryTriangleSize;
        }

        private static List<Vector3D> ReadBinaryCorners(byte[] data)
        {
            var corners = new List<Vector3D>();
            long count = BitConverter.ToUInt32(data, BinaryHeaderSize);
            for (long triangle = 0; triangle < count; triangle++)
            {
                // Each record: the normal, three corners (three floats each) and a 16-bit attribute.
                int offset = (int)(BinaryHeaderSize + 4 + triangle * BinaryTriangleSize + 12);
                for (int c = 0; c < 3; c++, offset += 12)
                {
                    corners.Add(new Vector3D(BitConverter.ToSingle(data, offset), BitConverter.ToSingle(data, offset + 4), BitConverter.ToSingle(data, offset + 8)));
                }
            }

            return corners;
        }

        private static List<Vector3D> ReadAsciiCorners(byte[] data)
        {
            var text = Encoding.ASCII.GetString(data);
            if (!text.TrimStart().StartsWith("solid", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var corners = new List<Vector3D>();
            foreach (var line in text.Split('\n'))
            {
                var parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 4 || !parts[0].Equals("vertex", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                corners.Add(new Vector3D(
                    double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture),
                    double.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture),
                    double.Parse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture)));
            }

            return corners;
        }
    }
}
