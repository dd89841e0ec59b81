using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interface der Steuerpunkt-Erfasser für Messungen implementieren 
    /// </summary>
    public interface IControlPointCreator
    {
        /// <summary>
        /// Liefert, ob alle Kontrollpunkte gesetzt und daher die Messung abgeschlossen ist
        /// </summary>
        bool IsComplete { get; }

        /// <summary>
        /// Liefert, ob die Erfassung des letzten Kontrollpunktes beendet werden kann.
        /// </summary>
        bool CanBeFinished { get; }

        /// <summary>
        /// Setzt einen neuen Kontrollpunkt.
        /// </summary>
        /// <param name="point">der gesetzte Kontrollpunkt.</param>
        void Add(Point3D point);

        /// <summary>
        /// Prüft, ob die aktuelle Position für den letzten Kontrollpunkt gültig ist
        /// </summary>
        /// <param name="position">neue Position des letzten Kontrollpunktes.</param>
        bool CanSetLastPointPosition(Point3D position);

        /// <summary>
        /// Setzt die neue Position des letzten Kontrollpunktes
        /// </summary>
        /// <param name="position">neue Position des letzten Kontrollpunktes.</param>
        void SetLastPointPosition(Point3D position);

        /// <summary>
        /// Entfernt den letzten Kontrollpunkt
        /// </summary>
        void RemoveLastControlPoint();

        /// <summary>
        /// Beenden die Erfassung der Kontrollpunkte.
        /// </summary>
        void Finish();
    }
}
