/*
 * Writes a mesh model as ASCII Wavefront OBJ text: one position line per vertex, then one
 * texture-coordinate line per vertex, then one face line per triangle, all returned in a fresh
 * memory stream.
 */
using System.Globalization;
using System.IO;
using System.Text;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;

namespace Evvovik.MediaStorage.Save
{
    public class ObjSaver : IMediaBaseModelSaver
    {
        public string SupportedFileType
        {
            get
            {
                return "OBJ.Mesh";
            }
        }

        public Stream Save(IMediaBaseModel model)
        {
            if (!(model is IMeshModel meshModel)) 
                throw new FenterixInvalidArgumentException("Model is not a Mesh");
            var stream = new MemoryStream();
            using (var streamWriter = new StreamWriter(stream, Encoding.ASCII))
            {
                foreach (var vertex in meshModel.Vertices)
                {
                    // Invariant culture keeps '.' as the decimal separator whatever the machine's
                    // locale is.
                    streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}",
                        vertex.Position.X, vertex.Position.Y, vertex.Position.Z));
                }

                // Texture coordinates follow the same vertex order as positions, so index n names
                // both, and each face can reuse one index for v and vt.
                foreach (var vertex in meshModel.Vertices)
                {
                    streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture,"vt {0} {1}",
                        vertex.TextureMapping.U, vertex.TextureMapping.V));
                }

                foreach (var triangle in meshModel.TriangleIndices)
                {
                    // OBJ indices are 1-based, so a triangle (0, 1, 2) becomes 'f 1/1 2/2 3/3'.
                    streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "f {0}/{0} {1}/{1} {2}/{2}",
                        triangle.X + 1, triangle.Y + 1, triangle.Z + 1));
                }

                streamWriter.Flush();
                
                // Disposing the StreamWriter also closes the underlying stream, so its bytes are
                // copied into a new stream that stays open for the caller.
                return new MemoryStream(stream.ToArray());
            }
        }
    }
}
