using Evvovik.Quatato.Domain;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Szenenobjekt-Modell für Meshdarstellung
    /// </summary>
    public interface ISceneModelMesh<out TMesh>
    {
        /// <summary>
        /// The material the mesh is currently rendered with.
        /// </summary>
        RenderMaterial CurrentRenderMaterial { get; }

        /// <summary>
        /// Mesh.
        /// </summary>
        TMesh Mesh { get; }

        /// <summary>
        /// Liefert die Transformation.
        /// </summary>
        Matrix3D Transform { get; }

        /// <summary>
        /// Ein Wert zwischen 0.0f und 1.0f bestimmt die Transparenz; Standard 1.0f. 0.0f = vollkommen transparent; 1.0f = komplett deckend.
        /// </summary>
        double Opacity { get; set; }
    }
}
