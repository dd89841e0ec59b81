using System.Windows;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interface für "Röntgen" von Objekten.
    /// Die Erläuterung findet sich in der Beschreibung der Projektpropertie 'X-Ray'.
    /// </summary>
    public interface IXrayable : IHitTestPoint2D
    {
        /// <summary>
        /// Liefert/bestimmt den Radius der "Röntgen"-Einschränkung
        /// </summary>
        double Radius { get; set; }

        /// <summary>
        /// Setzt die der "Röntgen"-Einschränkung zu Grunde liegende Koordinaten
        /// </summary>
        /// <param name="point">Basis-Koordinaten.</param>
        void DoXray(Point point);
    }

    /// <summary>
    /// Controls how the focus point is displayed; Hidden and None differ only in whether the grid
    /// is also hidden.
    /// </summary>
    public enum SceneModelFocusPointVisibility
    {
        /// <summary>
        /// Fokuspunkt wird gar nicht gesetzt/angezeigt. 
        /// </summary>
        Hidden,

        /// <summary>
        /// Fokuspunkt wird in geringer Transparenz und mit kleinem Punkt angezeigt.
        /// </summary>
        Small,

        /// <summary>
        /// Fokuspunkt wird in voller Deckkraft und groß angezeigt.
        /// </summary>
        Full,

        /// <summary>
        /// Fokuspunkt wird gar nicht angezeigt - "Gitter" nicht sichtbar
        /// </summary>
        None
    }

    /// <summary>
    /// The axis a rotation turns about, relative to the view.
    /// </summary>
    enum RotationAxis
    {
        Horisontal,
        Vertical,
    }
}
