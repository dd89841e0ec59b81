using System.Windows.Media.Imaging;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Supplies the geometry and the texture of a <see cref="Mesh"/> from outside the domain (e.g. a media store).
    /// </summary>
    public interface IMeshSupplier
    {
        /// <summary>Reads the geometry and the texture; until then both are null.</summary>
        void LoadMesh();

        GeometricModel<ITriangleMeshCli> Model { get; }

        BitmapSource Texture { get; }
    }

    /// <summary>
    /// A textured surface mesh (e.g. a surface scan) whose data come from an external supplier.
    /// </summary>
    public class Mesh
    {
        public IMeshSupplier MeshSupplier { get; private set; }

        /// <summary>Sets the supplier that the mesh reads its geometry and texture from.</summary>
        public void SetExternalDataSupplier(IMeshSupplier meshSupplier)
        {
            MeshSupplier = meshSupplier;
        }
    }
}
