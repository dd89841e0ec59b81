using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Szenenobjekt-Modell für Liniendarstellung
    /// </summary>
public interface ISceneModelLines<out TScene, out TLine>
    {
        /// <summary>
        /// Linienstift.
        /// </summary>
        Pen LinePen { get; set; }

        /// <summary>
        /// Linien-Render-Modus.
        /// </summary>
        LineRenderMode LineRenderMode { get; set; }

        /// <summary>
        /// Das Szenenobjekt.
        /// </summary>
        TScene Scene { get; }

        /// <summary>
        /// Liefert die Linie(n) im 3D-Raum.
        /// </summary>
        TLine[] GetLines();
    }
}
