/*
 * Loads an OBJ mesh into a mesh model and applies a fixed correction transform. The transform is
 * built once from global mesh configuration and applied to every load.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage.Configuration;
using System.IO;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    /// Loads an obj file.
    /// </summary>
    public class ObjLoader : IMediaBaseModelLoader
    {
        /// <summary>
        /// Built once in the constructor; every mesh loaded by this instance gets the same
        /// transform.
        /// </summary>
        private readonly Matrix3D _transformation;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ObjLoader(IFenterixCategorizedConfiguration moduleConfiguration)
        {
            Assertion.NotNull(moduleConfiguration, () => moduleConfiguration);

            var m = Matrix3D.Identity;
            var objLegacyFixup = moduleConfiguration.LoadGlobalConfigurationFor<MeshModelConfiguration>();
            // Each call appends to the matrix, so points are translated first, then rotated, then
            // scaled. With translation (1,0,0), no rotation and scale 2, a vertex at the origin
            // ends at (2,0,0).
            m.Translate(objLegacyFixup.Translation);
            m.Rotate(objLegacyFixup.Rotation);
            m.Scale(objLegacyFixup.Scale);
            _transformation = m;
        }

        /// <summary>
        /// Returns the type specifier this loader handles.
        /// </summary>
        public string SupportedFileType => "OBJ.Mesh";

        /// <summary>
        /// Loads a mesh.
        /// </summary>
        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports = true)
        {
            Assertion.NotNull(inputStream, () => inputStream);
            Assertion.NotNull(outputModel, () => outputModel);

            var output = outputModel.AssertType<IMeshModel>("Model must be a MeshModel");
            // The input is buffered in full, then parsed with the transform; the two parts of the
            // result go to Import unchanged.
            var sculpture = ObjReader.Load(inputStream.LoadIntoMemoryStream(), _transformation);
            output.Import(sculpture.Item1, sculpture.Item2);
        }
    }
}
