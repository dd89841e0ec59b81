using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>  
    /// Exposes a method to load Obj 3d models file.  
    /// </summary>  
    public abstract class ObjReader
    {
        /// <summary>  
        /// Loads a 3d model from an Obj file.  
        /// </summary>  
        /// <param name="inputStream">The stream containing model vertices information. The stream is manually managed by caller code.</param>  
        /// <param name="transformation">The transformation to apply to the vertex before adding them to the collection.</param>  
        /// <returns>  
        /// A collection of vertices and triangles representing this mesh.  
        /// </returns>  
        public static Tuple<List<Triangle>, List<Vertex>> Load(Stream inputStream, Matrix3D transformation)
        {
            // Input is copied into memory so the gzip check can inspect the first bytes and the
            // parser can seek.
            var workStream = ProvideStream(inputStream);
            var vertices = new List<Vector3D>();
            var faces = new List<Face>();
            var textures = new List<TextureMapping>();

            FillLists(transformation, workStream, vertices, textures, faces);
            // Only the internal copy is disposed; the caller's stream stays open.
            workStream.Dispose();

            // Vertices and faces are collected in full before linking, because faces refer to
            // vertices by index.
            return BuildFenterixVertex(vertices, faces, textures);
        }

        private static Tuple<List<Triangle>, List<Vertex>> BuildFenterixVertex(IEnumerable<Vector3D> vertices, IEnumerable<Face> faces, IList<TextureMapping> textures)
        {
            var triangles = new List<Triangle>();
            var vertexes = new List<Vertex>();

            foreach (var vertex in vertices)
            {
                vertexes.Add(new Vertex { Position = vertex });
            }

            foreach (var face in faces)
            {
                // Face indices are already zero-based here.
                triangles.Add(new Triangle(face.Faces[0].V, face.Faces[1].V, face.Faces[2].V));

                for (var i = 0; i < 3; i++)
                {
                    var faceIndex = face.Faces[i];
                    // A vertex shared by several faces keeps the texture of the last face that
                    // uses it. Faces without a texture index leave Vt at 0, so they take the first
                    // texture entry; with no texture entries the mapping is left unset.
                    if (textures.Count > 0)
                        vertexes[faceIndex.V].TextureMapping = textures[faceIndex.Vt];
                }
            }

            return new Tuple<List<Triangle>, List<Vertex>>(triangles, vertexes);
        }

        private static void FillLists(Matrix3D transformation, object workStream, List<Vector3D> vertices, List<TextureMapping> textures, List<Face> faces)
        {
            var lineNumber = 0;
            ((Stream)workStream).Seek(0, SeekOrigin.Begin);

            using (var reader = new StreamReader((Stream)workStream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    // Only spaces separate tokens; repeated spaces collapse, but tabs stay inside
                    // tokens.
                    var values = line.Trim().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

                    if (values.Length == 0)
                        continue;

                    // Found a vertex line
                    switch (values[0])
                    {
                        case "v":
                            vertices.Add(ParseVertex(values, transformation));
                            break;
                        // Found a texture coordinate line
                        case "vt":
                            textures.Add(ParseTexture(values));
                            break;
                        // Found a face line
                        case "f":
                            faces.Add(ParseFace(values, lineNumber));
                            break;
                    }
                }
            }
        }

        private static MemoryStream ProvideStream(object inputStream)
        {
            var memoryStream = new MemoryStream();

            var ms = StreamTools.LoadIntoMemoryStream((Stream)inputStream);

            // The whole buffer is checked, so any bytes past the loaded length are never
            // inspected.
            if (IsGZipHeader(ms.GetBuffer()))
            {
                using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    gzip.CopyTo(memoryStream);
                }
            }
            else
            {
                ms.CopyTo(memoryStream);
            }

            return memoryStream;
        }

        private static Vector3D ParseVertex(IList<string> values, Matrix3D transformation)
        {
            // Exactly three coordinates are accepted, so an optional w component is rejected.
            if (values.Count != 4) throw new FenterixInvalidOperationException("Wrong vertex format");

            var original = new Point3D(ToDouble(values[1]), ToDouble(values[2]), ToDouble(values[3]));
            var transformed = transformation.Transform(original);

            // Full 4x4 transform including translation, since Transform is applied to a point type
            // here.
            return new Vector3D(transformed.X, transformed.Y, transformed.Z);
        }

        /// <summary>
        /// Parses a line with texture information
        /// </summary>
        private static TextureMapping ParseTexture(IList<string> values)
        {
            if (values.Count != 3) throw new FenterixInvalidOperationException("Wrong texture format");

            return new TextureMapping(ToDouble(values[1]), ToDouble(values[2]));
        }

        private static double ToDouble(object value)
        {
            // Invariant culture keeps '.' as the decimal separator whatever the machine locale.
            return Convert.ToDouble((string)value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a face line
        /// </summary>
        private static Face ParseFace(IList<string> values, int lineNumber)
        {
            // Only triangles are accepted: keyword plus three vertex references.
            if (values.Count != 4) throw new FenterixInvalidOperationException(string.Format("Invalid face format at line {0}: Face definition must contain 4 elements.", lineNumber));

            var face = new Face();

            for (var i = 0; i < 3; i++)
            {
                // Empty entries are kept, so "3//5" has an empty texture part and the normal index
                // 5 is not read as the texture index.
                var faceInfo = values[i + 1].Split(new[] { '/' }, System.StringSplitOptions.None);

                if (faceInfo.Length == 0)
                    throw new FenterixInvalidOperationException("Wrong face format");

                // File indices are one-based; 1 becomes 0. Negative relative indices are not
                // resolved.
                face.Faces[i].V = ToInt32(faceInfo[0]) - 1;

                if (faceInfo.Length >= 2 && faceInfo[1].Length > 0)
                    face.Faces[i].Vt = ToInt32(faceInfo[1]) - 1;
            }

            return face;
        }

        private static int ToInt32(object value)
        {
            return Convert.ToInt32((string)value, CultureInfo.InvariantCulture);
        }

        private static bool IsGZipHeader(byte[] arr)
        {
            // Gzip data begins with the two bytes 31 and 139.
            return arr.Length >= 2 && arr[0] == 31 && arr[1] == 139;
        }

        internal class Face
        {
            public FaceIndex[] Faces;

            public Face()
            {
                Faces = new FaceIndex[3];
            }
        }

        internal struct FaceIndex
        {
            public int V;
            public int Vt;
        }
    }
}
